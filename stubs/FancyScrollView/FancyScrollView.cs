// Stand-in for FancyScrollView (as shipped in Unity UI Extensions, namespace UnityEngine.UI.Extensions): a view that
// lays out cells cloned from a cell prefab over a scroll position given in items. Each visible item gets a cell whose
// UpdateContent/UpdatePosition (0..1 across the view) are called; cells are reused as the position moves.
using System.Collections.Generic;

namespace UnityEngine.UI.Extensions
{
    public class FancyScrollView<TData, TContext> : MonoBehaviour where TContext : class
    {
        [SerializeField, Range(float.Epsilon, 1f)] float cellInterval = 0.2f;
        [SerializeField, Range(0f, 1f)] float cellOffset = 0.5f;
        [SerializeField] protected bool loop;
        [SerializeField] GameObject cellBase;
        [SerializeField] Transform cellContainer;

        /// <summary>When set, the cells are refreshed on the next Update and the flag clears itself.</summary>
        public bool update;

        protected TContext context;
        protected List<TData> cellData = new List<TData>();
        readonly List<FancyScrollViewCell<TData, TContext>> m_Cells = new List<FancyScrollViewCell<TData, TContext>>();
        float m_CurrentPosition;

        protected virtual void Awake()
        {
            // A cell template placed in the scene stays hidden; cells are its clones.
            if (cellBase != null && cellBase.activeInHierarchy)
            {
                cellBase.SetActive(false);
            }
        }

        void Update()
        {
            if (update)
            {
                update = false;
                UpdateContents();
            }
        }

        public Transform GetCellsParent()
        {
            return cellContainer != null ? cellContainer : transform;
        }

        protected void SetContext(TContext context)
        {
            this.context = context;
            foreach (FancyScrollViewCell<TData, TContext> cell in m_Cells)
            {
                cell.SetContext(context);
            }
        }

        /// <summary>Gives every visible cell its item again (after cellData or the context changed).</summary>
        protected void UpdateContents()
        {
            Refresh(true);
        }

        /// <summary>Moves the view to a scroll position in items (the ScrollPositionController's OnUpdatePosition).</summary>
        protected void UpdatePosition(float position)
        {
            m_CurrentPosition = position;
            Refresh(false);
        }

        static int Mod(int a, int n)
        {
            int m = a % n;
            return m < 0 ? m + n : m;
        }

        void Refresh(bool forceContent)
        {
            if (cellBase == null)
            {
                return;
            }
            float interval = Mathf.Max(cellInterval, 0.0001f);
            int slots = Mathf.CeilToInt(1f / interval) + 1;
            while (m_Cells.Count < slots)
            {
                GameObject go = Instantiate(cellBase, GetCellsParent());
                FancyScrollViewCell<TData, TContext> cell = go.GetComponent<FancyScrollViewCell<TData, TContext>>();
                if (cell == null)
                {
                    Debug.LogError("FancyScrollView: the cell prefab has no FancyScrollViewCell<" + typeof(TData).Name + ", " + typeof(TContext).Name + ">");
                    Destroy(go);
                    return;
                }
                cell.DataIndex = -1;
                cell.SetContext(context);
                cell.SetVisible(false);
                m_Cells.Add(cell);
            }
            int count = cellData != null ? cellData.Count : 0;
            int start = Mathf.CeilToInt(m_CurrentPosition - cellOffset / interval);
            for (int k = 0; k < slots; k++)
            {
                int i = start + k;
                FancyScrollViewCell<TData, TContext> cell = m_Cells[Mod(i, slots)];
                float viewPosition = cellOffset + (i - m_CurrentPosition) * interval;
                int dataIndex = loop && count > 0 ? Mod(i, count) : i;
                if (dataIndex < 0 || dataIndex >= count || viewPosition > 1f)
                {
                    cell.SetVisible(false);
                    continue;
                }
                cell.SetVisible(true);
                if (forceContent || cell.DataIndex != dataIndex)
                {
                    cell.DataIndex = dataIndex;
                    cell.UpdateContent(cellData[dataIndex]);
                }
                cell.UpdatePosition(viewPosition);
            }
        }
    }

    public class FancyScrollViewCell<TData, TContext> : MonoBehaviour where TContext : class
    {
        /// <summary>Index in the view's data of the item this cell shows.</summary>
        public int DataIndex { get; set; }

        public virtual void SetContext(TContext context)
        {
        }

        public virtual void UpdateContent(TData itemData)
        {
        }

        /// <summary>Position of the cell across the view, 0 to 1.</summary>
        public virtual void UpdatePosition(float position)
        {
        }

        public virtual void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
        }
    }
}
