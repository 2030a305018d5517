/*
 * Serializable data model for the app's content: a root holding channels, musics, puzzles and A/B
 * tests, plus containers for random video and music picks and for end cards with their language
 * versions. ABTestBase mixes fields filled from the data with local per-user state.
 * AssignUserSegment draws the user's segment number first, then CurrentSegment looks up the
 * matching entry in ab_test_segments. IsInRange compares the test's start and end dates with a
 * reference time, and EndABTest and SetEmpty reset the test through Clear. Lookups on AppJsonInfo
 * scan their lists linearly and return the first id match.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.Networking;

namespace CCTV
{
    /// <summary>
    /// One A/B test: the snake_case fields describe the test and its segments, and the fields under
    /// the local data header track this user's draw and first-click, first-time and path flags.
    /// </summary>
    [Serializable]
    public class ABTestBase
    {
        public string title;
        public int id;
        /// <summary>
        /// Read by AssignUserSegment as the upper bound of the segment draw; values below 2 are
        /// raised to 2 there.
        /// </summary>
        public int number_of_segments = 2;
        public bool enabled = true;
        public string licence = string.Empty;
        public string season = string.Empty;
        public string episode_number = string.Empty;
        public string[] languages;
        public string[] metadata;
        public int percentage_of_users;
        public string start_date;
        public string end_date;
        public int channel_id;
        public bool is_test;
        public string code;
        public Segment[] ab_test_segments;

        //local data
        [Header("LOCAL DATA")]
        public int userSegment = -1;
        /// <summary>
        /// Working copy of number_of_segments after the minimum-of-two clamp; Clear puts it back to
        /// 2.
        /// </summary>
        int segmentsLength = 2;
        public bool firstSessionClick = true;
        public bool firstAllTimeClick = true;
        public bool firstSessionTime = true;
        public bool firstAllTimeTime = true;

        public bool firstSessionPath = true;
        public bool firstAllTimePath = true;
        public List<string> userSessionPath = new List<string>();


        /// <summary>
        /// Copies a subset of fields; number_of_segments, metadata, the first-click/time/path flags
        /// and userSessionPath keep this object's values. The arrays are assigned by reference, so
        /// both tests then share the same segment and language arrays.
        /// </summary>
        public virtual void CopyFrom(ABTestBase source)
        {
            title = source.title;
            id = source.id;
            channel_id = source.channel_id;
            enabled = source.enabled;
            licence = source.licence;
            season = source.season;
            episode_number = source.episode_number;
            start_date = source.start_date;
            end_date = source.end_date;
            percentage_of_users = source.percentage_of_users;
            ab_test_segments = source.ab_test_segments;
            languages = source.languages;
            userSegment = source.userSegment;
            code = source.code;
            is_test = source.is_test;
        }

        /// <summary>
        /// Linear search for the first segment whose segment number equals userSegment; returns
        /// null when none matches, e.g. while userSegment is still -1.
        /// </summary>
        public Segment CurrentSegment()
        {
            Debug.Log("DEBUG AB TESTS : CurrentSegment 1");
            Debug.Log("DEBUG AB TESTS : ab_test_segments Length : " + ab_test_segments.Length);
            Debug.Log("0 !???????????");
            //on boucle dans le tableau des segements
            for (int index = 0; index < ab_test_segments.Length; index++)
            {
                Debug.Log("DEBUG AB TESTS : CurrentSegment 1.1  id_" + index);
                Debug.Log("DEBUG AB TESTS : ab_test_segments[index]: " + ab_test_segments[index]);
                Debug.Log("DEBUG AB TESTS : ab_test_segments[index].thumbnail_url : " + ab_test_segments[index].thumbnail_url);
                Debug.Log("DEBUG AB TESTS : ab_test_segments[index].scale_episode_label : " + ab_test_segments[index].scale_episode_label);
                Debug.Log("DEBUG AB TESTS : userSegment : " + userSegment);
                Debug.Log("DEBUG AB TESTS : ab_test_segments[index].segment : " + ab_test_segments[index].segment);

                //s'il y a un index qui correspond 
                if (ab_test_segments[index].segment == userSegment)
                {
                    return ab_test_segments[index];
                }
                Debug.Log("DEBUG AB TESTS : CurrentSegment 1.2  id_" + index);
            }
            Debug.Log("DEBUG AB TESTS : CurrentSegment  2");
            Debug.Log("DEBUG AB TESTS : Ca retourne null, le problème est là !!!!");

            return null;
        }

        /// <summary>
        /// Returns false only when there are no segments; otherwise draws a segment number and
        /// returns true.
        /// </summary>
        public bool AssignUserSegment()
        {
            if (ab_test_segments == null)
            {
                Debug.Log("user segments is null");
                return false;
            }

            segmentsLength = number_of_segments;
            if (segmentsLength < 2)
            {
                Debug.LogError("a minimum of two segment elements required");
                segmentsLength = 2;
            }

            //get a random num between 1 to segments length including entries
            userSegment = UnityEngine.Random.Range(1, segmentsLength + 1);

            if (channel_id == -3)
            {
                Debug.Log("SEGMENT LENGTH : " + segmentsLength);
                Debug.Log("USER SEGMENT : " + userSegment);
            }

            return true;
        }

        /// <summary>
        /// Returns true only when the reference time lies strictly between start_date and end_date;
        /// a time equal to either bound counts as out of range.
        /// </summary>
        public bool IsInRange()
        {
            DateTime now;
            // Uses the DataManager's CurrentDate when one is set and parses; otherwise the
            // device's local time is the reference.
            var currentDate = Singleton<ELLEDEX.DataManager>.Instance != null && !string.IsNullOrEmpty(Singleton<ELLEDEX.DataManager>.Instance.CurrentDate) ? Singleton<ELLEDEX.DataManager>.Instance.CurrentDate : string.Empty;
            if (DateTime.TryParse(currentDate, out DateTime parsedDate))
                now = parsedDate;
            else
                now = DateTime.Now;

            // A malformed date string makes Convert.ToDateTime throw, which is logged and treated
            // as out of range.
            try
            {
                m_startDateTime = Convert.ToDateTime(start_date);
                m_endDateTime = Convert.ToDateTime(end_date);
                return m_startDateTime < now && now < m_endDateTime;
            }
            catch (Exception e)
            {
                ConsoleProDebug.LogToFilter("Could not transform string to DateTime. Error: " + e.Message, "ABTest");
                return false;
            }
        }

        //to call when the test is done
        public virtual void EndABTest()
        {
            if (ab_test_segments != null)
            {
                Debug.Log("ENDING AB TEST: " + code);
            }
            Clear();

        }

        //call when the current ab test is empty
        public void SetEmpty()
        {
            Clear();
        }

        /// <summary>
        /// Resets identity, dates, segments and languages and sets percentage_of_users to 100;
        /// code, licence, season and the local flags and path keep their values.
        /// </summary>
        void Clear()
        {
            id = -1;
            title = null;
            userSegment = -1;
            channel_id = -1;
            start_date = null;
            end_date = null;
            percentage_of_users = 100;
            ab_test_segments = null;
            segmentsLength = 2;
            languages = null;
        }

        /// <summary>
        /// Hold the dates last parsed by IsInRange; nothing else here writes them.
        /// </summary>
        DateTime m_startDateTime;
        DateTime m_endDateTime;
    }

    [Serializable]
    public class Segment
    {
        public string code;
        public string scale_episode_label = "null";
        public int id;
        public string[] metadata;
        public string thumbnail_url;
        public string hls_index_url;
        public string audio_file_url;
        public int segment;
        public int index_in_element;
        public string local_thumbnail_path;
    }

    [Serializable]
    public class DataContainer
    {
        public AppJsonInfo app = new AppJsonInfo();

    }

    [Serializable]
    public class AppJsonInfo
    {
        public string minimum_version;
        public string current_timestamp;
        public int id = 1;
        public string name = "carcity";

        public List<VideoChannel> channels = new List<VideoChannel>();
        public List<MusicData> musics = new List<MusicData>();
        public List<PuzzleData> puzzles = new List<PuzzleData>();

        public List<ABTestBase> ab_tests = new List<ABTestBase>();



        public VideoChannel GetChannelById(int id)
        {
            for (int i = 0, ll = channels.Count; i < ll; i++)
            {
                if (channels[i].id == id)
                {
                    return channels[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Position of the first channel with this id, or -1 when none has it.
        /// </summary>
        public int GetChannelIndexById(int id)
        {
            for (int i = 0, ll = channels.Count; i < ll; i++)
            {
                if (channels[i].id == id)
                {
                    return i;
                }
            }
            return -1;
        }

        public MusicData GetMusicById(int id)
        {
            for (int i = 0, ll = musics.Count; i < ll; i++)
            {
                if (musics[i].id == id)
                {
                    return musics[i];
                }
            }
            return null;
        }


    }



    [Serializable]
    public class RandomDataContainer
    {
        public RandomDataInfo info = new RandomDataInfo();
    }

    [Serializable]
    public class RandomDataInfo
    {
        public List<RandomVideoData> videoData = new List<RandomVideoData>();
        public List<RandomMusicData> musicData = new List<RandomMusicData>();
    }

    [Serializable]
    public class RandomVideoData
    {
        public int channelId;
        public int videoId, videoVersionId;
    }

    [Serializable]
    public class RandomMusicData
    {
        public int musicId, musicVersionId;
    }

    [Serializable]
    public class EndcardData
    {
        public string code;
        public int id;
        public int index;
        public bool enabled;
        public bool is_test;
        public string[] metadata;
        public EndcardVersionData[] endcard_versions;

        public bool is_AB_test;
        public bool is_in_specific_segment;
        public int userSegment = -1;

        public EndcardData() { }
        /// <summary>
        /// Copies fields and gives the copy new arrays, so resizing them does not touch the source;
        /// the EndcardVersionData elements are still shared objects. Null source arrays become
        /// empty arrays.
        /// </summary>
        public EndcardData(EndcardData source)
        {
            id = source.id;
            index = source.index;
            enabled = source.enabled;
            code = source.code;
            is_test = source.is_test;

            if (source.metadata != null)
            {
                metadata = new string[source.metadata.Length];
                Array.Copy(source.metadata, metadata, metadata.Length);
            }
            else
                metadata = new string[0];

            if (source.endcard_versions != null)
            {
                endcard_versions = new EndcardVersionData[source.endcard_versions.Length];
                Array.Copy(source.endcard_versions, endcard_versions, endcard_versions.Length);
            }
            else
                endcard_versions = new EndcardVersionData[0];
        }
    }

    [System.Serializable]
    public class EndcardVersionData
    {
        public string language_code;
        public int id;
        public string original_public_url;
        public string[] metadata;
    }
}
