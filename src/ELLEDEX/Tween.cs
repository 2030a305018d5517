/*
 * Wraps LeanTween so that each GameObject has at most one tracked tween of each TweenAction type,
 * using one static dictionary from GameObject to its list of live descriptors. Launch registers a
 * descriptor, cancels earlier tweens of the same type on that object and attaches a completion
 * hook that removes the entry. The cancel methods and queries read and edit the same dictionary.
 * Entries leave a list on completion or cancellation, but an emptied list keeps its key until
 * ClearDictionary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace ELLEDEX
{
    public static class Tween
    {
        /// <summary>
        /// Lists here are edited by completion hooks while being iterated, which is why the loops
        /// below run backwards and re-check membership.
        /// </summary>
        static Dictionary<GameObject, List<LTDescr>> GameObjectTweens = new Dictionary<GameObject, List<LTDescr>>();

        #region Launch
        public static LTDescr LaunchScale(GameObject gameObject, float scaleMultiplier, float time, Action onCompleteCallback = null)
        {
            // The target is the current local scale times the multiplier, read at launch, so 2 on
            // a scale of (1,1,1) tweens to (2,2,2).
            return Launch(LeanTween.scale(gameObject, gameObject.transform.localScale * scaleMultiplier, time), onCompleteCallback);
        }

        public static LTDescr LaunchScale(GameObject gameObject, Vector3 targetScale, float time, Action onCompleteCallback = null)
        {
            return Launch(LeanTween.scale(gameObject, targetScale, time), onCompleteCallback);
        }

        public static LTDescr LaunchRotationZ(GameObject gameObject, float targetRotation, float time, Action onCompleteCallback = null)
        {
            // Rotates by targetRotation degrees about the z axis, relative to the current
            // rotation.
            return Launch(LeanTween.rotateAround(gameObject, Vector3.forward, targetRotation, time), onCompleteCallback);
        }

        public static LTDescr LaunchMove(GameObject gameObject, Vector3 worldPosition, float time, Action onCompleteCallback = null)
        {
            return Launch(LeanTween.move(gameObject, worldPosition, time), onCompleteCallback);
        }

        public static LTDescr LaunchMove(RectTransform rectTransform, Vector3 targetPosition, float time, Action onCompleteCallback = null)
        {
            return Launch(LeanTween.move(rectTransform, targetPosition, time), onCompleteCallback);
        }

        public static LTDescr LaunchMoveLocal(GameObject gameObject, Vector3 worldPosition, float time, Action onCompleteCallback = null)
        {
            return Launch(LeanTween.moveLocal(gameObject, worldPosition, time), onCompleteCallback);
        }

        public static LTDescr LaunchAlpha(GameObject gameObject, float targetAlpha, float time, Action onCompleteCallback = null)
        {
            return Launch(LeanTween.alpha(gameObject, targetAlpha, time), onCompleteCallback);
        }

        public static LTDescr LaunchAlpha(CanvasGroup canvasGroup, float targetAlpha, float time, Action onCompleteCallback = null)
        {
            return Launch(LeanTween.alphaCanvas(canvasGroup, targetAlpha, time), onCompleteCallback);
        }

        public static LTDescr LaunchValue(GameObject gameObject, float startValue, float endValue, float time, Action onCompleteCallback = null)
        {
            return Launch(LeanTween.value(gameObject, startValue, endValue, time), onCompleteCallback);
        }

        public static LTDescr Launch(LTDescr descr, Action onCompleteCallback = null)
        {
            descr.toggle = false; // pause the startup of the tween so we have time to add the descr to the list.
            // The key is the GameObject of the tween's transform, so all tweens on one object
            // share a single list.
            GameObject go = descr.trans.gameObject;

            if (GameObjectTweens.ContainsKey(go))
            {
                int length = GameObjectTweens[go].Count - 1;
                // Walking backwards keeps lower indices valid while matches are removed. Example:
                // [move A, scale B, move C] plus a new move cancels C, then A, leaving [B] before
                // the new tween is appended.
                for (int i = length; i >= 0; --i)
                {
                    if (GameObjectTweens[go][i].type == descr.type) // cancel all tweens of the same type (ex move)
                    {
                        LTDescr replaced = GameObjectTweens[go][i];
                        replaced.toggle = false; // don't yet start this tween
                        // Whether the replaced tween's completion, including its own removal hook
                        // and callback, runs depends only on whether this new launch has a
                        // callback.
                        if (onCompleteCallback != null)
                        {
                            // Cancel tween and call his callback
                            LeanTween.cancel(replaced.id, true);
                        }
                        else
                        {
                            // Cancel tween without call his callback (as if the tween never started).
                            LeanTween.cancel(replaced.id, false);
                        }

                        // The cancel callback may already have removed entries, so the replaced
                        // tween is removed by reference.
                        GameObjectTweens[go].Remove(replaced);
                    }
                }

                // Appended after the loop so that the loop never matches and cancels the new
                // tween.
                GameObjectTweens[go].Add(descr);
            }
            else
            {
                GameObjectTweens.Add(go, new List<LTDescr>());
                GameObjectTweens[go].Add(descr);
            }

            // Delegates run in the order added, so the entry is removed before the caller's
            // callback runs; HasTweenOfType inside that callback no longer sees this tween.
            Action onComplete = () => RemoveFromList(go, descr);
            onComplete += onCompleteCallback;
            if (onComplete != null)
            {
                descr.setOnComplete(onComplete);
            }

            descr.toggle = true;

            return descr;
        }
        #endregion

        public static LTDescr OnCompleteLaunchTween(GameObject go, Vector3 to, float time, TweenAction tweenAction, LeanTweenType easeType, float delay = 0f)
        {
            // Launch replaces existing tweens by their scale type; only afterwards is the tag
            // changed to tweenAction. Later same-type replacement, CancelTween and HasTweenOfType
            // then match that tag.
            LTDescr descr = Launch(LeanTween.scale(go, to, time).setEase(easeType).setDelay(delay));
            descr.toggle = false;
            descr.type = tweenAction;
            descr.toggle = true;

            return descr;
        }

        public static LTDescr OnCompleteLaunchTween(GameObject go, float to, float time, TweenAction tweenAction, LeanTweenType easeType, float delay = 0f)
        {
            // Same as above, using a scaleX tween to a single float.
            LTDescr descr = Launch(LeanTween.scaleX(go, to, time).setEase(easeType).setDelay(delay));
            descr.toggle = false;
            descr.type = tweenAction;
            descr.toggle = true;

            return descr;
        }

        #region Cancel
        public static bool CancelTweensInGameObject(GameObject gameObject, bool callOnComplete = true)
        {
            if (GameObjectTweens.ContainsKey(gameObject))
            {
                // Returns true only when the object had at least one tracked tween, and false for
                // unknown or emptied entries.
                if (GameObjectTweens[gameObject].Count > 0)
                {
                    int length = GameObjectTweens[gameObject].Count - 1;
                    for (int i = length; i >= 0; --i)
                    {
                        LTDescr descr = GameObjectTweens[gameObject][i];
                        // Cancels by uniqueId. With callOnComplete the completion hook may already
                        // have removed the entry, hence the Contains check.
                        LeanTween.cancel(descr.uniqueId, callOnComplete);
                        if (GameObjectTweens[gameObject].Contains(descr))
                        {
                            RemoveFromList(gameObject, descr);
                        }
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        public static bool CancelTween(GameObject gameObject, TweenAction actionType, Action callbackAction = null)
        {
            if (GameObjectTweens.Count > 0)
            {
                if (GameObjectTweens.ContainsKey(gameObject))
                {
                    int length = GameObjectTweens[gameObject].Count - 1;
                    for (int i = length; i >= 0; --i)
                    {
                        // Only the most recently added match is cancelled before returning; older
                        // entries of the same type stay.
                        if (GameObjectTweens[gameObject][i].type == actionType)
                        {
                            if(callbackAction != null)
                            {
                                // Appended to the completion delegate built in Launch, so it runs
                                // after the removal hook and the original callback when the cancel
                                // below fires completion.
                                GameObjectTweens[gameObject][i]._optional.onComplete += callbackAction;
                            }

                            LeanTween.cancel(GameObjectTweens[gameObject][i].id, true);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public static Dictionary<GameObject, List<LTDescr>> TweensDictionary()
        {
            // Returns the live dictionary itself, so any change through it alters the tracking
            // used by every method here.
            return GameObjectTweens;
        }

        public static List<LTDescr> TweensOfGameObject(GameObject go)
        {
            if (GameObjectTweens.ContainsKey(go))
            {
                return GameObjectTweens[go];
            }
            // Returns null for an object never launched here or one cleared by ClearDictionary; an
            // object whose tweens all ended returns an empty list.
            return null;
        }

        public static bool CancelTween(GameObject gameObject, int id, bool callOnComplete = false)
        {
            if (GameObjectTweens.Count > 0)
            {
                if (GameObjectTweens.ContainsKey(gameObject))
                {
                    int length = GameObjectTweens[gameObject].Count - 1;
                    for (int i = length; i >= 0; --i)
                    {
                        if (GameObjectTweens[gameObject][i].id == id)
                        {
                            // The entry is kept before cancel, as the callback may shift the list.
                            LTDescr cancelled = GameObjectTweens[gameObject][i];
                            // callOnComplete defaults to false, so the completion hook does not
                            // remove the entry; RemoveFromList below does.
                            LeanTween.cancel(cancelled.id, callOnComplete);
                            RemoveFromList(gameObject, cancelled);
                            return true;
                        }
                    }
                }
            }

            return false;
        }
        #endregion Cancel


        /// <summary>
        /// Has Tween of type
        /// </summary>
        /// <param name="gameObject"></param>
        /// <param name="actionType"></param>
        /// <returns></returns>
        public static bool HasTweenOfType(GameObject gameObject, TweenAction actionType)
        {
            if (GameObjectTweens.Count > 0)
            {
                if (GameObjectTweens.ContainsKey(gameObject))
                {
                    // Entries leave the list on completion or cancellation, so this reflects
                    // tweens still tracked as running.
                    int length = GameObjectTweens[gameObject].Count - 1;
                    for (int i = length; i >= 0; --i)
                    {
                        if (GameObjectTweens[gameObject][i].type == actionType)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        #region Helpers

        private static void RemoveFromList(GameObject go, LTDescr tween, bool removeGameObject = false)
        {
            if (GameObjectTweens.ContainsKey(go))
            {
                // Contains makes a second removal of the same tween, e.g. by the hook after a
                // cancel, do nothing.
                if (GameObjectTweens[go].Contains(tween))
                {
                    GameObjectTweens[go].Remove(tween);
                }

                // Calls in this class use the default false, so keys stay after their lists empty.
                if (removeGameObject && GameObjectTweens[go].Count <= 0)
                {
                    GameObjectTweens.Remove(go);
                }
            }
        }
        #endregion Helpers

        #region Public utilities

        /// <summary>
        /// Clears this dictionary.
        /// </summary>
        public static void ClearDictionary()
        {
            // Forgets the tracking only: running tweens continue in LeanTween, and their removal
            // hooks then find no key and do nothing.
            GameObjectTweens.Clear();
        }

        /// <summary>
        /// Returns the number of tweens active in the dictionary.
        /// </summary>
        /// <returns>The number of tweens.</returns>
        public static int NumberOfActiveTweens()
        {
            // Counts GameObject keys, including objects whose lists are empty, rather than
            // individual tweens.
            return GameObjectTweens.Count;
        }
        #endregion Public utilities
    }
}
