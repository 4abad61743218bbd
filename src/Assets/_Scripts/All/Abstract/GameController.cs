/*
 * Base class for a scene's game controller. Awake marks the game enabled and then runs the
 * SelectebleInit, GameInitor and ButtonInitor hooks in that order. Start runs GameStart and then
 * PlaginInitor. GameEnable switches objects under _Interface between paused and running; for each
 * MonoBehaviour, its PauseAttribute decides whether to call IPauseble Pause/Restore, toggle
 * colliders, or do nothing. Bake and DeletAllKey are editor context-menu actions that fill the
 * interface lists and wipe PlayerPrefs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.All.Attributes;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets._Scripts.All.Abstract
{
    public abstract class GameController : MonoBehaviour
    {
        public bool IsEnable { get; protected set; }
        public GameObject GameUIControllerObject;
        public Transform _Interface;
        protected List<IInitializable> Initializables;
        protected List<IPauseble> Pausebles;
        

        private void Awake()
        {
            // This is set before the hooks run, so GameEnable(true) during setup does nothing and
            // only GameEnable(false) takes effect.
            IsEnable = true;
            SelectebleInit();
            GameInitor();
            ButtonInitor();
        }

        private void Start()
        {
            GameStart();
            // Any exception from PlaginInitor is logged by message only, so Start still finishes
            // normally.
            try
            {
                PlaginInitor();
            }catch(System.Exception e)
            {
                Debug.LogError("GameController PlaginInitor Exception " + e.Message);
            }
        }
        public static void Quit()
        {
            Application.Quit();
        }
        public virtual void GameEnable(bool enable)
        {
            // Skipping an unchanged state keeps Pause or Restore from being called twice in a row.
            if (IsEnable == enable) { return; }
            IsEnable = enable;
            Feature.RecursivelyAction(_Interface, (obj) =>
            {
                MonoBehaviour[] mbs = obj.GetComponents<MonoBehaviour>();

                foreach (var mb in mbs)
                {
                    // Unity returns null entries for missing scripts. The host object then gets
                    // the default rule, which toggles its colliders unless it is itself an
                    // IPauseble.
                    if (mb == null)
                    {
                        SimplePause(obj,enable);
                        continue;
                    }
                    
                    var type = mb.GetType();
                    MemberInfo info = type;
                    // Passing true also picks up a PauseAttribute declared on a base class.
                    var attr = info.GetCustomAttributes(true);

                    if (attr.OfType<PauseAttribute>().Any())
                    {
                        var pause = attr.OfType<PauseAttribute>();
                        foreach (var pauseAttribute in pause)
                        {
                            // NonePause stops reading further attributes. Attributes already
                            // handled in this loop stay applied, and the default rule is not used
                            // for this component.
                            if (pauseAttribute.NonePause) { break; }
                            if (pauseAttribute.IPauseble)
                            {
                                var iPauseble = mb as IPauseble;
                                if (iPauseble!=null)
                                {
                                    if (enable)
                                    {
                                        iPauseble.Restore();
                                    }
                                    else
                                    {
                                        iPauseble.Pause();
                                    }
                                }
                            }

                            // This toggles the colliders of the whole object, not only those tied
                            // to this component.
                            if (pauseAttribute.ColliderEnable)
                            {
                                var col = obj.GetComponent<Collider>();
                                if (col != null) {col.enabled = enable;}

                                var col2 = obj.GetComponent<Collider2D>();
                                if (col2 != null) {col2.enabled = enable;}
                            }
                        }
                    }
                    else
                    {
                        SimplePause(mb,enable);
                    }
                }
            });
        }
        protected abstract void GameStart();
        [ContextMenu("Bake")]
        public void Bake()
        {
            // FindObjectsOfType returns only active objects, so inactive ones are left out of both
            // lists.
            Initializables = new List<IInitializable>(FindObjectsOfType<MonoBehaviour>().OfType<IInitializable>());
            Pausebles = new List<IPauseble>(FindObjectsOfType<MonoBehaviour>().OfType<IPauseble>());
        }

        /// <summary>
        /// Default rule: an IPauseble is paused or restored. Any other component instead has the
        /// Collider and Collider2D on its GameObject set to match enable.
        /// </summary>
        private static void SimplePause(Component mb,bool enable)
        {
            var iPauseble = mb as IPauseble;
            if (iPauseble!=null)
            {
                if (enable)
                {
                    iPauseble.Restore();
                }
                else
                {
                    iPauseble.Pause();
                }
            }
            else
            {
                var col = mb.GetComponent<Collider>();
                if (col != null) {col.enabled = enable;}

                var col2 = mb.GetComponent<Collider2D>();
                if (col2 != null) {col2.enabled = enable;}
            }
        }
        protected abstract void ButtonInitor();
        protected abstract void SelectebleInit();
        protected abstract void GameInitor();

        [ContextMenu("DeletAllKey")]
        public void DeletAllKey()
        {
            // Removes every stored PlayerPrefs key for the application.
            PlayerPrefs.DeleteAll();
        }

        protected abstract void PlaginInitor();
        protected abstract void GameCompleat();
    }
}
