using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using static ELLEDEX.Constants;

namespace RENVOZO
{
    [CreateAssetMenu(fileName = "PuzzlesData.asset", menuName = "Custom/Puzzles Data", order = 1)]
    public class PuzzlesDataScriptableObject : ScriptableObjectAddressable<PuzzlesDataScriptableObject>
    {
        public CategoryPuzzlesData[] categories;
        public Color availableFrameColor = Color.white;
        public Color unavailableGrayColor = Color.gray;
        public System.Action OnCategoriesComparedWithLocal;

        private const string kPuzzlesFileName = "puzzles.json";

        /// <summary>
        /// The same puzzle for a whole week, picked among the puzzles of every category; null when
        /// the catalogue has none.
        /// </summary>
        public PuzzleElementData GetPuzzleOfTheWeek()
        {
            List<PuzzleElementData> puzzles = new List<PuzzleElementData>();
            for (int i = 0; i < categories.Length; i++)
            {
                // A null category or one with no puzzle array is skipped rather than failing.
                if (categories[i] != null && categories[i].puzzles != null)
                {
                    puzzles.AddRange(categories[i].puzzles);
                }
            }
            if (puzzles.Count == 0)
            {
                return null;
            }
            // The list follows category order, so reordering categories can change which puzzle a
            // given index picks.
            return puzzles[new ProceduralWeekSelector().Calculate(puzzles.Count)];
        }

        /// <summary>
        /// As the drawings do: a category is new when puzzles.json misses it or lists other puzzle
        /// ids (with no file the authored flags stay); the one-shot listener is called a frame later,
        /// then the file is rewritten with the current catalogue.
        /// </summary>
        public IEnumerator CompareCategoriesSetNewAndSaveToLocalCR()
        {
            string path = LocalUrls.PersistentDataPath + kPuzzlesFileName;
            if (File.Exists(path))
            {
                CategoriesJsonContainer saved = JsonUtility.FromJson<CategoriesJsonContainer>(File.ReadAllText(path));
                if (saved != null && saved.categories != null)
                {
                    for (int i = 0; i < categories.Length; i++)
                    {
                        // If the file lists a category id twice, only the first entry is compared.
                        CategoryJsonContainer found = saved.categories.FirstOrDefault(c => c != null && c.categoryId == categories[i].id);
                        // SequenceEqual is order-sensitive, so merely reordering a category's
                        // puzzles also marks it new.
                        categories[i].isNew = found == null || found.puzzleIds == null || !found.puzzleIds.SequenceEqual(categories[i].GetPuzzleIds());
                    }
                }
            }

            // The flags are set in this frame, and the listener runs only after the next frame
            // starts.
            yield return null;

            if (OnCategoriesComparedWithLocal != null)
            {
                // The field is cleared before the call, so a listener that subscribes again from
                // inside the callback waits for the next comparison instead of being dropped.
                System.Action callback = OnCategoriesComparedWithLocal;
                OnCategoriesComparedWithLocal = null;
                callback();
            }

            // Saving after the comparison makes a category new only until the next run with an
            // unchanged catalogue.
            SaveCategoriesToJson();
        }

        public void SaveCategoriesToJson()
        {
            CategoriesJsonContainer dataJson = new CategoriesJsonContainer();
            dataJson.categories = new CategoryJsonContainer[categories.Length];
            for (int i = 0; i < categories.Length; i++)
            {
                dataJson.categories[i] = new CategoryJsonContainer();
                dataJson.categories[i].categoryId = categories[i].id;
                dataJson.categories[i].puzzleIds = categories[i].GetPuzzleIds();
            }
            File.WriteAllText(LocalUrls.PersistentDataPath + kPuzzlesFileName, JsonUtility.ToJson(dataJson));
        }

        [System.Serializable]
        public class CategoryJsonContainer
        {
            public string categoryId = string.Empty;
            public string[] puzzleIds;
        }

        [System.Serializable]
        public class CategoriesJsonContainer
        {
            public CategoryJsonContainer[] categories;
        }
    }
}
