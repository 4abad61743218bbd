/*
 * Marks chosen unit cards in a panel with a highlight frame taken from a shared pool. On show, if
 * IsOn is set and IsForceChoose is not, each card whose UnitName is in SelectOptions gets a frame
 * moved to its position; on hide, every frame in use goes back to the pool. Pooled frames rest
 * off-screen at _holdPos instead of being destroyed. The pool lists are static, so all instances
 * share them, and they are emptied on each scene load.
 */
using System;
using System.Collections.Generic;
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets._Scripts.Game.Ui
{
    public class BuildHelper : MonoBehaviour, IInitializable, IObjectsPooller<RectTransform>
    {
        private readonly Vector3 _holdPos = new Vector3(0, -1500, 0);
        public bool IsOn;
        public bool IsForceChoose;
        public UiPanel Panel;
        public string[] SelectOptions;
        private const string Selection = "Frame Gold Select";

        /// <summary>
        /// _pool holds every frame and _freePool holds the subset not currently on screen.
        /// </summary>
        private static readonly List<RectTransform> _pool;
        private static readonly List<RectTransform> _freePool;
        private readonly List<RectTransform> _use = new List<RectTransform>(5);

        private BuildData[] _buildDatas;

        static BuildHelper()
        {
            _pool = new List<RectTransform>(5);
            _freePool = new List<RectTransform>(5);
            // Cleared on scene load because the frames belonged to the old scene; the next Init
            // then refills the pool.
            SceneManager.sceneLoaded += (scene, mode) =>
             {
                 _pool.Clear();
                 _freePool.Clear();
             };
        }

        private void Awake()
        {
            Init();
        }

        public void Init()
        {
            _buildDatas = Panel.PanelTransform.GetComponentsInChildren<BuildData>();
            Panel.OnShowComplate += OnShow;
            Panel.OnHideComplate += OnHide;
            StaticInit();
        }

        private void StaticInit()
        {
            // Only the first instance to initialize after a scene load creates the five starting
            // frames.
            if (_pool.Count > 0)
                return;
            var framePrefab = Resources.Load<RectTransform>(Selection);
            print(framePrefab + " скрипт на удаление");
            for (int i = 0; i < 5; i++)
            {
                // Frames are parented to the panel's parent, not to the panel itself.
                AddObject(Instantiate(framePrefab, Panel.PanelTransform.parent));
            }
        }

        private void OnShow()
        {
            if (!IsOn)
                return;
            if (IsForceChoose)
                return;
            foreach (var buildData in _buildDatas)
            {
                if (Array.Exists(SelectOptions, s => s == buildData.UnitName))
                {
                    Select(buildData);
                }
            }
        }

        private void OnHide()
        {
            foreach (var rectTransform in _use)
                ReturnObject(rectTransform);
            _use.Clear();
        }

        private void Select(BuildData buildData)
        {
            var frame = GetFreeObject();
            frame.transform.position = buildData.transform.position;
            _use.Add(frame);
        }

        public List<RectTransform> AllObjects { get { return _pool; } set { } }
        public List<RectTransform> NotInUseObjects { get { return _freePool; } set { } }

        public void AddObject(RectTransform @object)
        {
            _pool.Add(@object);
            _freePool.Add(@object);
            @object.anchoredPosition = _holdPos;
        }

        public void RemoveObject(RectTransform @object)
        {
            _pool.Remove(@object);
            _freePool.Remove(@object);
        }

        public RectTransform GetFreeObject()
        {
            // When the free list is empty, one new frame is added first, so the pool grows instead
            // of failing.
            if (_freePool.Count == 0)
                AddObject(Instantiate(Resources.Load<RectTransform>(Selection), Panel.PanelTransform.parent));
            var frame = _freePool[0];
            _freePool.RemoveAt(0);
            return frame;
        }

        /// <summary>
        /// Moves the frame off-screen and marks it free; it stays in _pool.
        /// </summary>
        public void ReturnObject(RectTransform @object)
        {
            @object.anchoredPosition = _holdPos;
            _freePool.Add(@object);
        }
    }
}
