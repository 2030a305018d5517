/// <summary>
/// Look-ups of a channel's episodes by the labels of the weekly catalogue.
/// </summary>
public static class VideoChannelLookups
{
	/// <summary>
	/// Id of the version in the user's language whose scale episode label is the given one; -1 when
	/// the channel has no such version.
	/// </summary>
	public static int GetVideoVersionIdByScaleEpisodeLabel(this VideoChannel channel, string label) {
		for (int i = 0; i < channel.videos.Count; i++) {
			VideoSelector video = channel.videos[i];
			if (video == null || video.video_versions == null) {
				continue;
			}
			for (int j = 0; j < video.video_versions.Length; j++) {
				VideoVersion version = video.video_versions[j];
				if (version.scale_episode_label == label && version.language_code == ELLEDEX.DataManager.ThreeCharLanguage) {
					return version.id;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Id of the channel's video that holds the given version; -1 when none does.
	/// </summary>
	public static int GetVideoIdByVideoVersionId(this VideoChannel channel, int versionId) {
		for (int i = 0; i < channel.videos.Count; i++) {
			if (channel.videos[i] != null && channel.videos[i].video_versions != null && channel.videos[i].GetVideoVersionById(versionId) != null) {
				return channel.videos[i].id;
			}
		}
		return -1;
	}
}
