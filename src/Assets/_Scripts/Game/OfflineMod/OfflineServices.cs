/*
 * NetServices for single-player games: it runs Photon in offline mode and applies player abilities
 * locally. Init disconnects, switches offline mode on, becomes Instance and builds the pool.
 * Offline mode then reports a master connection, which creates a room and, after half a second,
 * fires the game-start and player-connect events and starts Initor. The lobby, room and GUI
 * callbacks are overridden with empty bodies, so the base versions do not run.
 */
using Assets._Scripts.All;
using Assets._Scripts.Data;
using Assets._Scripts.Game.GamePlayer;
using Assets._Scripts.Game.Ui;
using UnityEngine;

namespace Assets._Scripts.Game.OfflineMod
{
    public class OfflineServices : NetServices
    {

        public override void Init()
        {
            // The local player is always the main player here, so the ability methods below always
            // use command 0.
            IsMainPlayer = true;

            // Disconnecting first makes the switch to offline mode start from an unconnected
            // state.
            PhotonNetwork.Disconnect();
            PhotonNetwork.offlineMode = true;

            // Set before InitPool, so pool setup and later spawns reach this instance through
            // NetServices.Instance.
            Instance = this;

            InitPool();

            _economic = GetComponent<Economic>();
        }

        public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {

        }

        public override void OnConnectedToMaster()
        {
            
            // The room name is only a label; in offline mode no server is contacted.
            PhotonNetwork.CreateRoom("Offline");

            // The half-second wait separates room creation from the start events; game start fires
            // before player connect.
            Feature.Invoke(new WaitForSeconds(0.5f), () =>
            {
                InvokeStartGame();
                InvokeOnPlayerConnect();

                StartCoroutine(Initor());
            });
            
        }

        public override void OnJoinedLobby()
        {

        }

        public override void OnReceivedRoomListUpdate()
        {

        }

        public override void OnJoinedRoom()
        {

        }

        public override void OnCreatedRoom()
        {

        }

        protected override void OnGUI()
        {
            
        }

        #region Magic Data 

        public override void SmallBomb(Vector3 place)
        {
            // Command 0 when this is the main player, otherwise 1; the bomb explodes locally at
            // the place's x and z, and the damage text is shown.
            var commandId = (byte)(IsMainPlayer ? 0 : 1);
            SmallBombExplose(commandId, place.x, place.z);
            GameUiController.Instance.ActionTextPanel.Show(PlayerActionTextPanel.Text.Damage);
        }

        public override void Attack(Vector3 place)
        {
            var commandId = (byte)(IsMainPlayer ? 0 : 1);
            AttackBuff(commandId, place.x, place.z);
            GameUiController.Instance.ActionTextPanel.Show(PlayerActionTextPanel.Text.BuffAttack);
        }

        public override void Armor(Vector3 place)
        {
            var commandId = (byte)(IsMainPlayer ? 0 : 1);
            ArmorBuff(commandId, place.x, place.z);
            GameUiController.Instance.ActionTextPanel.Show(PlayerActionTextPanel.Text.BuffDefence);
        }

        /// <summary>
        /// The Vector3 overload forwards to the overload that takes a command id and coordinates,
        /// then shows the heal text.
        /// </summary>
        public override void Hill(Vector3 place)
        {
            var commandId = (byte)(IsMainPlayer ? 0 : 1);
            Hill(commandId, place.x, place.z);
            GameUiController.Instance.ActionTextPanel.Show(PlayerActionTextPanel.Text.Hill);
        }

        #endregion
    }
}
