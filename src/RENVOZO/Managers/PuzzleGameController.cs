/*
 * Runs one puzzle round. Start reads the mode and difficulty from GameManagerAppPuzzles, applies
 * the chosen texture to the materials, and loads a random prefab for that mode and difficulty;
 * OnPuzzleLoaded instantiates it and calls StartNewGame. StartNewGame wraps each child of the
 * puzzle in a PuzzlePieceData and then either scrambles the pieces in place (Swap) or lays them
 * into container slots with the extra pieces queued. As a touch listener, it picks the nearest
 * free piece and forwards the drag to JigsawPiece, which calls back PiecesPlacedCounterPlusOne and
 * PlacePieceToDeckIfAvailable. Once the placed count reaches numberOfPieces, an ending animation
 * plays and the selection menu loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ELLEDEX;
using static ELLEDEX.Constants;
using ELLEDEX.Interfaces;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;
using Random = System.Random;

namespace RENVOZO.Managers
{
    /// <summary>
    /// Holds the assets for each mode: the parent of the container slots, the prefab path lists per
    /// difficulty, and the piece scale in the deck per difficulty.
    /// </summary>
    [Serializable]
    public class GameModeResources
    {
        public Transform containerParent;
        /// <summary>
        /// Each entry is appended to the base address with ".prefab". The index is drawn from 0 up
        /// to Length, so every array that gets used must be non-empty.
        /// </summary>
        public string[] easyTexturePaths;
        [Space(9)]
        public string[] mediumTexturePaths;
        [Space(9)]
        public string[] hardTexturePaths;
        /// <summary>
        /// For the chosen difficulty, this value is copied into piecesScaleInContainer and from
        /// there into each piece's startScale.
        /// </summary>
        public float easyPiecesScaleInDeck = 0.5f;
        public float mediumPiecesScaleInDeck = 0.5f;
        public float hardPiecesScaleInDeck = 0.5f;
    }

    public class PuzzleGameController : Singleton<PuzzleGameController>, ITouchLong
    {
        [Header("References")]
        public Material[] textureMaterials;

        public Collider2D containerCollider;
        public GameObject containerBackground;
        public GameObject swapBackground;

        public ParticleSystem starParticles;
        public ParticleSystem endingParticles;
        public SpriteRenderer endingMask;

        [Header("Resources")]
        public GameModeResources jigsawResources;
        public GameModeResources shapesResources;
        public GameModeResources shatteredResources;
        public GameModeResources swapResources;

        [Header("Read Only")]
        public GameObject puzzleInstance;
        public Transform containerParent;
        public int placedPieces;
        public int numberOfPieces;
        public PuzzlePieceData[] piecesData;
        /// <summary>
        /// Index i here, piecesData[i] and child i of the puzzle all refer to the same piece.
        /// </summary>
        private PuzzlePieceBehaviourBase[] m_piecesBehaviour;

        [SerializeField]
        private int m_numberOfShufflingIterations;

        private Vector3 m_lastTakenPosition;

        /// <summary>
        /// Pieces that didn't fit into a slot, waiting in order for a freed slot.
        /// </summary>
        private List<PuzzlePieceBehaviourBase> m_piecesOutsideDeck;
        private Transform m_puzzleParent;
        /// <summary>
        /// The piece being dragged, or null when no drag is active.
        /// </summary>
        private JigsawPiece m_currentDraggingJigsawPiece;

        /// <summary>
        /// The mask's authored alpha, saved in Start. The mask is hidden at alpha 0 until the
        /// ending fades it back to this value.
        /// </summary>
        private float m_endingMaskAlpha;

        [Header("Game")]
        public GameMode currentGameMode = GameMode.Swap;
        public GameDifficulty currentDifficultyLevel = GameDifficulty.Medium;

        [Header("Params")]
        public float minDistanceToTakePiece = 5f;
        public string puzzleCompletionSound = "puzzles_completion.mp3";

        /// <summary>
        /// Scale of pieces sitting in deck slots, set from the chosen difficulty before the pieces
        /// are built.
        /// </summary>
        public float piecesScaleInContainer = 1f;

        private void Start()
        {
            // Registered here and removed in OnDestroy, so the touch manager never keeps a
            // destroyed listener.
            TouchManager.AddTouchListener(this);

            // A fresh transform at the origin with identity rotation and scale, so the
            // instantiated puzzle keeps the prefab's own layout.
            m_puzzleParent = new GameObject("puzzle_parent").transform;
            m_puzzleParent.position = Vectors.Zero;
            m_puzzleParent.localScale = Vectors.One;
            m_puzzleParent.rotation = Quaternions.Identity;
            m_puzzleParent.SetParent(transform);

            currentGameMode = GameManagerAppPuzzles.Instance.CurrentGameMode;
            currentDifficultyLevel = GameManagerAppPuzzles.Instance.CurrentDifficulty;

            if (GameManagerAppPuzzles.Instance != null && GameManagerAppPuzzles.Instance.SelectedPuzzleTexture != null)
            {
                for (int i = 0; i < textureMaterials.Length; i++)
                {
                    textureMaterials[i].mainTexture = GameManagerAppPuzzles.Instance.SelectedPuzzleTexture;
                }
            }

            if (endingMask)
            {
                // Saves the authored alpha and then hides the mask by setting alpha to 0.
                m_endingMaskAlpha = endingMask.color.a;
                endingMask.color = new Color(endingMask.color.r, endingMask.color.g, endingMask.color.b, 0);
            }

            InstantiatePuzzleAndStartGameOnFinished();
        }

        private void OnDestroy()
        {
            TouchManager.RemoveTouchListener(this);
        }

        /// <summary>
        /// JigsawPiece calls this once for each correct placement. With 12 pieces, the twelfth call
        /// reaches 12 &gt;= 12 and starts the ending.
        /// </summary>
        public void PiecesPlacedCounterPlusOne()
        {
            placedPieces++;
            if (placedPieces >= numberOfPieces)
            {
                PlayEnding();
            }
        }

        private void PlayEnding()
        {
            Debug.Log("playing ending. Add something later!");

            StartCoroutine(EndingCR());
        }

        /// <summary>
        /// Fades in the mask, queues the completion sound, plays one of four random animations,
        /// starts the particles about 0.6 s later, and loads the selection menu 2 s after that.
        /// </summary>
        private IEnumerator EndingCR()
        {
            if (endingMask)
            {
                endingMask.DOFade(m_endingMaskAlpha, 0.5f).SetEase(Ease.InOutSine);
            }

            SoundManager.PlaySoundWithDelay(puzzleCompletionSound, 0.2f);

            // The upper bound is exclusive: one of the four animations, 0 to 3.
            int randomAnim = DataManager.GetRandomRange(0, 4);

            if (randomAnim == 0)
            {
                puzzleInstance.transform.DOShakeScale(1f, 0.75f).SetEase(Ease.InOutSine).SetDelay(0.25f);

                yield return new WaitForSeconds(0.66f);

                if (endingParticles)
                {
                    endingParticles.Play();
                }
            }
            else if (randomAnim == 1)
            {
                puzzleInstance.transform.DOSpiral(1f, null, SpiralMode.ExpandThenContract, 1f).SetEase(Ease.InOutSine).SetDelay(0.25f);

                yield return new WaitForSeconds(0.66f);

                if (endingParticles)
                {
                    endingParticles.Play();
                }
            }
            else if (randomAnim == 2)
            {
                // Each piece shrinks to 85% and yoyos back, with starts staggered by 0.15 s: piece
                // 0 at 0.5 s, piece 1 at 0.65 s, piece 2 at 0.8 s.
                float delay = 0.5f;
                for (int i = 0; i < piecesData.Length; i++)
                {
                    piecesData[i].piece.DOScale(piecesData[i].piece.transform.localScale * 0.85f, 0.33f).
                        SetDelay(delay).
                        SetEase(Ease.InOutSine).
                        SetLoops(2, LoopType.Yoyo);

                    delay += 0.15f;
                }

                yield return new WaitForSeconds(0.6f);

                if (endingParticles)
                {
                    endingParticles.Play();
                }
            }
            else if (randomAnim == 3)
            {
                // At most the first four pieces jump onto their recorded world start positions,
                // 0.33 s apart; with 3 pieces the jumps start at 0.5, 0.83 and 1.16 s.
                int jumpingPiecesCount = Mathf.Min(piecesData.Length, 4);
                float delay = 0.5f;
                for (int i = 0; i < jumpingPiecesCount; i++)
                {
                    piecesData[i].piece.DOJump(piecesData[i].startPosition, 4f, 1, 0.45f).
                        SetDelay(delay);

                    delay += 0.33f;
                }

                yield return new WaitForSeconds(0.6f);

                if (endingParticles)
                {
                    endingParticles.Play();
                }
            }

            yield return new WaitForSeconds(2f);

            ScenesManager.Instance.FadeAndLoadScene("Puzzles_Selection_Menu");
        }

        /// <summary>
        /// Chooses the resources for the current mode, then builds the address from the base path,
        /// a random entry of the difficulty's list, and ".prefab". For example, entry "p" gives
        /// "Puzzles/Addressable_Resources/p.prefab".
        /// </summary>
        private void InstantiatePuzzleAndStartGameOnFinished()
        {
            //FIND THE PARENT
            GameModeResources gameModeResources = null;

            if (currentGameMode == GameMode.Jigsaw)
                gameModeResources = jigsawResources;
            else if (currentGameMode == GameMode.Swap)
                gameModeResources = swapResources;
            else if (currentGameMode == GameMode.Shapes)
                gameModeResources = shapesResources;
            else if (currentGameMode == GameMode.Shattered)
                gameModeResources = shatteredResources;

            containerParent = gameModeResources.containerParent;

            //FIND THE ADDRESS
            string address = "Puzzles/Addressable_Resources/";

            // Easy and Medium have their own branches; Hard and any other value take the last
            // branch.
            if (currentDifficultyLevel == GameDifficulty.Easy)
            {
                piecesScaleInContainer = gameModeResources.easyPiecesScaleInDeck;
                address += gameModeResources.easyTexturePaths[DataManager.GetRandomRange(0, gameModeResources.easyTexturePaths.Length)] + ".prefab";
            }
            else if (currentDifficultyLevel == GameDifficulty.Medium)
            {
                piecesScaleInContainer = gameModeResources.mediumPiecesScaleInDeck;
                address += gameModeResources.mediumTexturePaths[DataManager.GetRandomRange(0, gameModeResources.mediumTexturePaths.Length)] + ".prefab";
            }
            else
            {
                piecesScaleInContainer = gameModeResources.hardPiecesScaleInDeck;
                address += gameModeResources.hardTexturePaths[DataManager.GetRandomRange(0, gameModeResources.hardTexturePaths.Length)] + ".prefab";
            }

            Debug.Log("Insitantiating addressable: " + address);

            AddressablesManager.LoadAsset<GameObject>(address, OnPuzzleLoaded);
        }

        /// <summary>
        /// On success, instantiates a copy, activates it, parents it under puzzle_parent and starts
        /// the game; on failure, returns to the selection menu.
        /// </summary>
        private void OnPuzzleLoaded(IAsyncOperation<GameObject> op)
        {
            if (op.Status == AsyncOperationStatus.Succeeded)
            {
                puzzleInstance = Instantiate(op.Result);

                puzzleInstance.SetActive(true);
                puzzleInstance.transform.SetParent(m_puzzleParent);

                StartNewGame();
            }
            else
            {
                ScenesManager.Instance.FadeAndLoadSceneAddressable("Puzzles_Selection_Menu");
                
                Debug.LogError("game could not be initialized because addressable was not found!");
            }
        }


        public void PlayStartParticles(Vector3 position)
        {
            // Keeps the particle system's own depth and moves it only in x and y.
            position.z = starParticles.transform.position.z;
            starParticles.transform.position = position;

            starParticles.Play();
        }

        /// <summary>
        /// Gets the positions of the container slots
        /// </summary>
        /// <param name="scale"></param>
        /// <returns></returns>
        public Vector3[] GetPositions(ref float scale)
        {
            scale = piecesScaleInContainer;
            Vector3[] posArray = new Vector3[containerParent.childCount];

            for (int i = 0; i < posArray.Length; i++)
            {
                posArray[i] = containerParent.GetChild(i).transform.position;
            }

            return posArray;
        }

        /// <summary>
        /// Gets disordered positions of the container slots
        /// </summary>
        /// <param name="scale"></param>
        /// <returns></returns>
        public Vector3[] DisorderAndGetPositions(ref float scale)
        {
            Vector3[] posArray = GetPositions(ref scale);

            new Random().Shuffle(posArray);

            return posArray;
        }

        public Vector3[] GetScales()
        {
            // Multiplies each slot's local scale by the container's local scale, one component at
            // a time: a child of (0.5, 0.5, 1) under a container of (2, 2, 1) gives (1, 1, 1).
            Vector3[] scaleArray = new Vector3[containerParent.childCount];

            for (int i = 0; i < scaleArray.Length; i++)
            {
                scaleArray[i] = containerParent.GetChild(i).transform.localScale;
                scaleArray[i].x *= containerParent.transform.localScale.x;
                scaleArray[i].y *= containerParent.transform.localScale.y;
                scaleArray[i].z *= containerParent.transform.localScale.z;
            }

            return scaleArray;
        }

        /// <summary>
        /// Invoke a new game
        /// </summary>
        public void StartNewGame()
        {
            // Puts the container collider on TransparentFX so JigsawPiece's overlap mask can
            // detect it.
            if (containerCollider)
            {
                containerCollider.gameObject.layer = LayerMask.NameToLayer("TransparentFX");
            }


            // Includes inactive pieces. The prefab's direct children must be exactly the pieces,
            // one behaviour each and in the same order, so that index i pairs the right data with
            // the right behaviour.
            m_piecesBehaviour = puzzleInstance.GetComponentsInChildren<PuzzlePieceBehaviourBase>(true);

            piecesData = new PuzzlePieceData[m_piecesBehaviour.Length];

            for (int i = 0; i < piecesData.Length; i++)
            {
                piecesData[i] = new PuzzlePieceData(i, puzzleInstance.transform.GetChild(i));
                // startScale is the deck scale that SetSmall and JigsawPiece's size switching
                // return the piece to.
                piecesData[i].startScale = piecesScaleInContainer;

                m_piecesBehaviour[i].piece = piecesData[i];
            }

            numberOfPieces = piecesData.Length;


            // Every mode except Swap uses the slot-and-drag flow.
            if (currentGameMode == GameMode.Swap)
            {
                StartSwapGame();
            }
            else
            {
                StartJigsawGame();
            }
        }

        /// <summary>
        /// Scrambles the pieces in place, hides the container slots and their background, and shows
        /// the swap background.
        /// </summary>
        public void StartSwapGame()
        {
            ShufflePiecesForSwapPuzzle();

            if (containerParent)
                containerParent.gameObject.SetActive(false);

            containerBackground.gameObject.SetActive(false);
            swapBackground.gameObject.SetActive(true);
        }

        /// <summary>
        /// Piece i takes slot i at z -10, is activated and set to deck scale; pieces past the slot
        /// count are queued in order. Every piece is then parked at Vectors.Far, and the coroutine
        /// moves the slotted ones back two frames later. With 10 pieces and 6 slots, pieces 0 to 5
        /// return to their slots and 6 to 9 stay parked.
        /// </summary>
        public void StartJigsawGame()
        {
            m_piecesOutsideDeck = new List<PuzzlePieceBehaviourBase>();

            Vector3[] positionArray = GetPositions(ref piecesScaleInContainer);

            for (int i = 0; i < m_piecesBehaviour.Length; i++)
            {
                if (i < positionArray.Length)
                {
                    Vector3 position = positionArray[i];
                    position.z = -10f; //should not use sorting layer compatible z, because piece can be down pieces
                    m_piecesBehaviour[i].transform.position = position;
                    m_piecesBehaviour[i].deckPosition = position;
                    m_piecesBehaviour[i].gameObject.SetActive(true);
                    m_piecesBehaviour[i].transform.localScale = piecesScaleInContainer * Vectors.One;
                }
                else
                {
                    m_piecesOutsideDeck.Add(m_piecesBehaviour[i]);
                }

                m_piecesBehaviour[i].transform.position = Vectors.Far;
            }

            StartCoroutine(PlacePiecesAfterTwoFrames());
        }

        /// <summary>
        /// Waits two frames to guarantee all other pieces are in place (they can be on the position we drag to do the mix)
        /// </summary>
        /// <returns></returns>
        private IEnumerator PlacePiecesAfterTwoFrames()
        {
            yield return null;

            yield return null;

            // Only indices below the slot count return; queued pieces stay parked until
            // PlacePieceToDeckIfAvailable brings them in.
            for (int i = 0; i < m_piecesBehaviour.Length; i++)
            {
                if (i < containerParent.childCount)
                {
                    m_piecesBehaviour[i].transform.position = m_piecesBehaviour[i].deckPosition;
                }
            }
        }


        public void SetLastPieceTakenStartPosition(Vector3 lastTakenPosition)
        {
            m_lastTakenPosition = lastTakenPosition;
        }

        /// <summary>
        /// Places the piece to container deck.
        /// </summary>
        public void PlacePieceToDeckIfAvailable(Vector3 lastTakenPosition)
        {
            SetLastPieceTakenStartPosition(lastTakenPosition);

            if (m_piecesOutsideDeck != null && m_piecesOutsideDeck.Count >= 1)
            {
                m_piecesOutsideDeck[0].transform.position = lastTakenPosition;
                m_piecesOutsideDeck[0].deckPosition = lastTakenPosition;
                m_piecesOutsideDeck[0].gameObject.SetActive(true);
                m_piecesOutsideDeck[0].SetSmall();
                m_piecesOutsideDeck.RemoveAt(0);
            }
        }

        /// <summary>
        /// Reorders the piece in hierarchy to make some of them BEHIND others, so even with the same sortingOrder the pieces appear in different order
        /// </summary>
        private void ShufflePiecesTransformOrder()
        {
            Transform[] transforms = new Transform[puzzleInstance.transform.childCount];

            for (int i = 0; i < transforms.Length; i++)
            {
                transforms[i] = puzzleInstance.transform.GetChild(i);
            }

            new Random().Shuffle(transforms);

            for (int i = 0; i < transforms.Length; i++)
            {
                for (int j = 0; j < puzzleInstance.transform.childCount; j++)
                {
                    if (transforms[i] == puzzleInstance.transform.GetChild(j))
                    {
                        puzzleInstance.transform.GetChild(j).SetSiblingIndex(i);
                    }
                }
            }

            transforms = null;
        }

        /// <summary>
        /// Repeats random shuffles until no piece keeps its own index. Each pass gives the piece
        /// now at index i the start local position of original piece i, and moves it there. With 3
        /// pieces, order [2,0,1] is accepted and [1,0,2] is rejected because piece 2 stays put.
        /// Zero pieces finish on the first pass; one piece can never satisfy the rule, so at least
        /// two are needed.
        /// </summary>
        private void ShufflePiecesForSwapPuzzle()
        {
            m_numberOfShufflingIterations = 0;
            bool shuffling = true;

            PuzzlePieceData[] dataArray = new PuzzlePieceData[piecesData.Length];
            for (int i = 0; i < dataArray.Length; i++)
            {
                // Nothing has moved yet at this point, so each copy records the same start local
                // position as piecesData.
                dataArray[i] = new PuzzlePieceData(i, piecesData[i].piece);
            }

            while (shuffling)
            {
                new Random().Shuffle(dataArray);

                for (int i = 0; i < dataArray.Length; i++)
                {
                    dataArray[i].disorderedIndex = i;
                    dataArray[i].disorderedPosition = piecesData[i].startLocalPosition;
                }

                bool noPieceInOriginalSlot = true;

                for (int i = 0; i < dataArray.Length; i++)
                {
                    // Pieces are moved on every pass, rejected ones included; the accepted pass
                    // leaves the final arrangement.
                    dataArray[i].piece.localPosition = dataArray[i].disorderedPosition;

                    if (dataArray[i].startIndex == dataArray[i].disorderedIndex)
                    {
                        noPieceInOriginalSlot = false;
                    }
                }

                if (noPieceInOriginalSlot)
                {
                    shuffling = false;
                    Debug.Log("ENDED DISORDERING PIECES");
                }

                m_numberOfShufflingIterations++;
            }
        }

        /// <summary>
        /// Ignored in Swap mode. Otherwise it picks the nearest piece that is touchable and not yet
        /// placed, at a distance strictly below minDistanceToTakePiece. With a limit of 5 and
        /// pieces at 3 and 2, the piece at 2 wins; on an exact tie, the earlier index is kept.
        /// </summary>
        public void OnTouchBegan(Vector3 worldPos)
        {
            if (currentGameMode != GameMode.Swap)
            {
                float closestDistance = minDistanceToTakePiece;

                for (int i = 0; i < m_piecesBehaviour.Length; i++)
                {
                    if (!m_piecesBehaviour[i].inGoodPosition && m_piecesBehaviour[i].allowTouch)
                    {
                        float distance = Vector2.Distance(m_piecesBehaviour[i].transform.position, worldPos);

                        if (distance < closestDistance)
                        {
                            m_currentDraggingJigsawPiece = m_piecesBehaviour[i].GetComponent<JigsawPiece>();
                            closestDistance = distance;
                        }
                    }
                }

                if (m_currentDraggingJigsawPiece != null)
                {
                    m_currentDraggingJigsawPiece.SetTouchPosition(worldPos);
                    m_currentDraggingJigsawPiece.OnDragBegan();
                }
            }
        }

        public void OnTouchUpdated(Vector3 worldPos)
        {
            // Each touch move updates only the dragged piece's x and y target.
            if (m_currentDraggingJigsawPiece != null)
            {
                m_currentDraggingJigsawPiece.SetTouchPosition(worldPos);
            }
        }

        public void OnTouchEnded(Vector3 worldPos, float velocityXScreen, float velocityYScreen)
        {
            // The piece decides for itself whether to snap into place or go back to the deck;
            // clearing the reference ends the drag.
            if (m_currentDraggingJigsawPiece != null)
            {
                m_currentDraggingJigsawPiece.OnDragEnded();
                m_currentDraggingJigsawPiece = null;
            }
        }
    }
}
