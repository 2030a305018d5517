/*
 * At Start, sets the TextMesh to the name of gameObjectToSetNameOf, or of this object if that is
 * unset. For example, "Level_01(Clone)" becomes "Level 01".
 */
using UnityEngine;

namespace RENVOZO
{
    [RequireComponent(typeof(TextMesh))]
    public class SetTextMeshEqualToGameObjectName : MonoBehaviour
    {
        public GameObject gameObjectToSetNameOf;

        void Start()
        {
            string text = gameObjectToSetNameOf != null ? gameObjectToSetNameOf.name : gameObject.name;
            text = text.Replace("_", " ");
            text = text.Replace("(Clone)", string.Empty);
            GetComponent<TextMesh>().text = text;
        }
    }
}
