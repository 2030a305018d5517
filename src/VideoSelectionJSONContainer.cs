using System;

/// <summary>
/// The mini TV's episode catalogue as stored in its file: {"container":{"weeks":[...]}}.
/// </summary>
[Serializable]
public class VideoSelectionJSONContainer
{
	public VideoSelection container = new VideoSelection();
}

/// <summary>
/// The episodes the TV shows, one set per week. Every device picks the same set during a week
/// (ProceduralWeekSelector).
/// </summary>
[Serializable]
public class VideoSelection
{
	public VideoSelectionWeek[] weeks = new VideoSelectionWeek[0];

	/// <summary>
	/// This week's episodes; null when the catalogue is empty, so the TV picks random ones instead.
	/// </summary>
	public VideoData[] GetCurrentVideosSelection()
	{
		if (weeks == null || weeks.Length == 0)
		{
			return null;
		}
		VideoData[] videos = weeks[new ProceduralWeekSelector(weeks.Length).Calculate()].videos;
		return videos != null && videos.Length > 0 ? videos : null;
	}
}

[Serializable]
public class VideoSelectionWeek
{
	public VideoData[] videos = new VideoData[0];
}

/// <summary>
/// One episode of the catalogue, named by its scale episode label "&lt;channel code&gt;_&lt;episode&gt;".
/// </summary>
[Serializable]
public class VideoData
{
	public string scaleEpisodeLabel;
}
