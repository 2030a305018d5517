/*
 * Holds the drawing catalogue as a scriptable object loaded through Addressables: categories of
 * drawings, dated drawing-of-the-week entries and a category order. GetDrawingOfTheWeek returns
 * the first dated entry whose range holds the present; otherwise it picks a category and a drawing
 * with a procedural week selector. CompareCategoriesSetNewAndSaveToLocalCR reads the drawing ids
 * saved in drawings.json under the persistent data path. It flags each category whose ids changed,
 * or that is absent from the file, as new, then fires a one-shot callback. It then overwrites the
 * file with the current ids, so the next run compares against this one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static ELLEDEX.Constants;
using ELLEDEX.Functions;

namespace CCDRAWING
{
    [CreateAssetMenu(fileName = "DrawingsData.asset", menuName = "Custom/Drawings Data", order = 1)]
    public class DrawingsDataScriptableObject : ScriptableObjectAddressable<DrawingsDataScriptableObject>
    {
        public CategoryDrawingData[] categories;
        public DrawingOfTheWeekContainer[] drawingsOfTheWeek;
        public System.Action OnCategoriesComparedWithLocal;

        public Color blockedElementColor = Color.white;

        public bool comparedWithLocal = false;

        public string[] categoriesInOrder;

        private const string drawingsFileName = "drawings.json";

        public DrawingElementData GetDrawingOfTheWeek()
        {
            if (drawingsOfTheWeek != null)
            {
                for (int i = 0; i < drawingsOfTheWeek.Length; i++)
                {
                    if (drawingsOfTheWeek[i].IsInRange())
                    {
                        return drawingsOfTheWeek[i].data;
                    }
                }
            }

            //get procedural if no element of the array is in range
            ProceduralWeekSelector weekSelector = new ProceduralWeekSelector();
            // The selector is called twice, first sized by the category count and then by the
            // chosen category's drawing count. Its results index those arrays directly.
            int categoryIndex = weekSelector.Calculate(categories.Length);
            int drawingIndex = weekSelector.Calculate(categories[categoryIndex].drawings.Length);
            DrawingElementData data = categories[categoryIndex].drawings[drawingIndex];
            // If the picked entry is null, the first drawing of the first category is returned
            // instead. The catalogue therefore needs at least one category holding at least one
            // drawing.
            if (data != null)
            {
                Debug.Log("Drawing of the week is: " + data.id);
                return data;
            }

            //if for some reason the data is null, return the first element as default value. 
            //Technically this should never happen!
            return categories[0].drawings[0];
        }

        public IEnumerator CompareCategoriesSetNewAndSaveToLocalCR()
        {
            string path = LocalUrls.PersistentDataPath + drawingsFileName;
            // Stays false for the whole pass, so anyone polling comparedWithLocal waits until the
            // file has been read and rewritten.
            comparedWithLocal = false;
            if(System.IO.File.Exists(path))
            {
                using (WWW www = WWWUtility.GetFromLocalUrlUsingWWW(path))
                {
                    yield return www;

                    string jsonString = www.text;
                    CategoriesJsonContainer dataJsonContainer = JsonUtility.FromJson<CategoriesJsonContainer>(jsonString);

                    if (dataJsonContainer != null)
                    {
                        CategoryJsonContainer[] savedCategories = dataJsonContainer.categories;
                        if (savedCategories != null)
                        {
                            for (int i = 0; i < categories.Length; i++)
                            {
                                if (categories[i] != null)
                                {
                                    bool found = false;
                                    for (int j = 0; j < savedCategories.Length; j++)
                                    {
                                        // Categories are matched by id. Their drawing ids must be
                                        // equal in the same order, so saved ids a,b against
                                        // current b,a still mark the category as new. Null
                                        // categories are skipped and keep their isNew value.
                                        if (categories[i].id == savedCategories[j].categoryId)
                                        {
                                            string[] savedDrawingIds = savedCategories[j].drawingIds;
                                            string[] currentDrawingIds = categories[i].GetDrawingIds();

                                            categories[i].isNew = !savedDrawingIds.SequenceEqual(currentDrawingIds);
                                            found = true;
                                            break;
                                        }
                                    }
                                    if (!found)
                                    {
                                        categories[i].isNew = true;
                                    }

                                    ConsoleProDebug.LogToFilter("category " + categories[i].id + " is new: " + categories[i].isNew, "Player");
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // With no saved file, each category keeps the isNew value stored in the asset; the
                // values are only logged.
                for (int i = 0; i < categories.Length; i++)
                    ConsoleProDebug.LogToFilter("category " + categories[i] + " is new: " + categories[i].isNew, "Player");
            }
            if (OnCategoriesComparedWithLocal != null)
            {
                OnCategoriesComparedWithLocal.Invoke();
                // The callback is cleared after it runs, so each subscriber is called once per
                // subscription.
                OnCategoriesComparedWithLocal = null;
            }

            // Saving after comparing means a category reads as new only on the first run after its
            // ids change; on the next run the ids match.
            SaveCategoriesToJson();

            comparedWithLocal = true;
        }

        /// <summary>
        /// Writes one entry per category, in array order. A null category becomes id "null" with no
        /// drawings, and an empty drawing id is written as the text "null".
        /// </summary>
        public void SaveCategoriesToJson()
        {
            CategoriesJsonContainer dataJson = new CategoriesJsonContainer();
            dataJson.categories = new CategoryJsonContainer[categories.Length];
            for (int i = 0; i < dataJson.categories.Length; i++)
            {
                if (categories[i] != null)
                {
                    dataJson.categories[i] = new CategoryJsonContainer(categories[i].id, categories[i].drawings.Length);
                    for (int j = 0; j < dataJson.categories[i].drawingIds.Length; j++)
                    {
                        if (!string.IsNullOrEmpty(categories[i].drawings[j].id))
                        {
                            dataJson.categories[i].drawingIds[j] = categories[i].drawings[j].id;
                        }
                        else
                        {
                            dataJson.categories[i].drawingIds[j] = "null";
                        }
                    }
                }
                else
                {
                    //special case for null elements
                    dataJson.categories[i] = new CategoryJsonContainer("null", 0);
                }
            }
            string json = JsonUtility.ToJson(dataJson);
            string path = LocalUrls.PersistentDataPath + drawingsFileName;
            // Overwrites the whole file each time.
            System.IO.File.WriteAllText(path, json);

        }

        [System.Serializable]
        public class StringContainer
        {
            public string categoryId;
        }

        [System.Serializable]
        public class CategoryJsonContainer
        {
            public string categoryId = string.Empty;
            public string[] drawingIds;

            /// <summary>
            /// Only sizes the id array; the caller fills each slot.
            /// </summary>
            public CategoryJsonContainer(string name, int numberOfDrawings)
            {
                this.categoryId = name;
                this.drawingIds = new string[numberOfDrawings];
            }
        }


        /// <summary>
        /// JsonUtility cannot serialize a bare array at the top level, so the category list is
        /// wrapped in this object.
        /// </summary>
        [System.Serializable]
        class CategoriesJsonContainer
        {
            public CategoryJsonContainer[] categories;
        }
    }
}
