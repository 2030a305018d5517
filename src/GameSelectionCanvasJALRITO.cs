/*
 * Lays out the game elements found under gamesParent in a horizontal row and records them in
 * gamesList, then fades out the scene and registers for touch events. Start builds the list and
 * positions, and OnDestroy removes the touch registration that Start added. The touch callbacks
 * only log messages.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ELLEDEX;
using Object = UnityEngine.Object;
using ELLEDEX.Interfaces;
using UnityEngine.UI.Extensions;
using UnityEngine.SceneManagement;

public class GameSelectionCanvasJALRITO : Singleton<GameSelectionCanvasJALRITO>, ITouchLong
{
    /// <summary>
    /// Pairs a game element with its id and its child position under gamesParent; button is not set
    /// by the constructor.
    /// </summary>
    [Serializable]
    public class JALRITOGamePlusUI
    {
        public string gameId;
        public int index;
        public CarCityWorldGameElement game;
        public UnityEngine.UI.Button button;

        public JALRITOGamePlusUI(string gameId, int index, CarCityWorldGameElement game)
        {
            this.gameId = gameId;
            this.index = index;
            this.game = game;
        }
    }

    public List<JALRITOGamePlusUI> gamesList = new List<JALRITOGamePlusUI>();

    public Transform gamesParent;
    public float cellSpace = 15f;

    public HorizontalScrollSnap horizontalScrollSnap;
    #region Private Variables
        /// <summary>
        /// Running x offset for the next element, starting at zero and growing by cellSpace for
        /// each element placed.
        /// </summary>
        private float m_margin;
    #endregion
    
    #region Unity Functions

    // Use this for initialization
    void Start ()
    {
        if (Singleton<GameSelectionCanvasJALRITO>.Instance == null)
            Singleton<GameSelectionCanvasJALRITO>.Init();
        else if (Singleton<GameSelectionCanvasJALRITO>.Instance != this)
        {
            Destroy(this);
        }

        gamesList = new List<JALRITOGamePlusUI>();
        for (int i = 0; i < gamesParent.childCount; i++)
        {
            // Children without a CarCityWorldGameElement are skipped, so index keeps the child
            // position and can have gaps; with cellSpace 15, elements at children 0 and 2 get
            // indices 0 and 2 but x positions 0 and 15.
            CarCityWorldGameElement gamePlus = gamesParent.GetChild(i).GetComponent<CarCityWorldGameElement>();
            if (gamePlus)
            {
                gamesList.Add(new JALRITOGamePlusUI(gamePlus.gameId, i, gamePlus));
                // Also resets the local y and z to zero, so the row depends only on cellSpace and
                // not on where the children were in the scene.
                gamePlus.transform.localPosition = new Vector3(m_margin, 0);
                m_margin += cellSpace;
            }
        }
        
        ScenesManager.Instance.FadeOut();
        TouchManager.AddTouchListener(this);
    }

    void OnDestroy()
    {
        TouchManager.RemoveTouchListener(this);
    }

    #endregion

    #region Old-Fake Scroll Snap

    public void OnTouchBegan(Vector3 worldPos)
    {
        Debug.Log("touch began");
    }

    public void OnTouchUpdated(Vector3 worldPos)
    {
        Debug.Log("touch update");
    }

    public void OnTouchEnded(Vector3 worldPos, float velocityXScreen, float velocityYScreen)
    {
        Debug.Log("touch finished");
    }

    #endregion
}
