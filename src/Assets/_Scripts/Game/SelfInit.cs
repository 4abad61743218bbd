/*
 * On Start, unless Init has already been called, sends Init to every component on this object and
 * its children. That broadcast reaches this component too and marks it initialized.
 */
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using UnityEngine;

namespace Assets._Scripts.Game
{
    class SelfInit : MonoBehaviour, IInitializable
    {
        private bool _isInit;

        private void Start()
        {
            if (_isInit)
                return;

            BroadcastMessage(nameof(Init));
        }

        public void Init()
        {
            _isInit = true;
        }
    }
}
