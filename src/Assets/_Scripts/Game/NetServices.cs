/*
 * Connects to Photon, then either creates a hidden room (main player) or joins it by name, and
 * waits up to about 35 seconds for a second player before returning to the menu. It also pools
 * networked game objects by prefab name: GetFreeObject instantiates over the network when no free
 * copy is left, then applies upgrade stats, team, grid cell and position. Player skills are sent
 * as RPCs to all clients; each client plays the sound and effect, but only the main player's
 * client changes targets. OnPhotonSerializeView packs every registered handler's state into one
 * byte array and routes incoming blocks back to handlers by view id. Init must run first, since it
 * sets Instance and the Economic component that spawning uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.GameControll;
using Assets._Scripts.Game.GamePlayer;
using Assets._Scripts.Game.GamePlayer.Effects;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using Assets._Scripts.Game.GamePlayer.Sync;
using Assets._Scripts.Game.HexPathfinding;
using Assets._Scripts.Game.Ui;
using Assets._Scripts.AudioControl;

namespace Assets._Scripts.Game
{
    /// <summary>
    /// Serves as Photon callback receiver, stream observer for unit state and pool of networked
    /// GameObjects.
    /// </summary>
    public class NetServices : Photon.PunBehaviour, IInitializable, IPunObservable, IObjectsPooller<GameObject>
    {
        /// <summary>
        /// Decides room creation versus joining, the command id sent with RPCs (0 for main, 1
        /// otherwise), and whether this client applies skill effects to targets.
        /// </summary>
        public bool IsMainPlayer;
        /// <summary>
        /// Passed to ConnectUsingSettings as the Photon game version string.
        /// </summary>
        public string GameVersion = "0.1";
        public string RoomName = "NewRoom";

        /// <summary>
        /// Taken from the same GameObject in Init and told about every spawned object.
        /// </summary>
        protected Economic _economic;

        /// <summary>
        /// Its AttackData is shared and overwritten by each skill RPC before use.
        /// </summary>
        [SerializeField] protected PlayerSkills PlayerSkills;

        /// <summary>
        /// Handlers keyed by PhotonView viewID, used when sending and receiving the state stream
        /// and when a command loses.
        /// </summary>
        protected readonly Dictionary<int, PlayerDataHandler> _instantiatedGameObjects =
            new Dictionary<int, PlayerDataHandler>();

        /// <summary>
        /// Every object ever added to the pool, in use or free; UpgradeUnitRpc scans this list.
        /// </summary>
        private List<GameObject> _allObj = new List<GameObject>(50);

        /// <summary>
        /// Off-field parking spot for objects that are pooled but not in play.
        /// </summary>
        private Vector3 _holdPos = new Vector3(-100, 100);
        /// <summary>
        /// Set once the room reaches two players, which ends the timeout loop in
        /// ConnectPlayerProgress.
        /// </summary>
        private bool isConnectProgressFinish;
        public GameObject[] Prefabs;

        /// <summary>
        /// Free objects per key (object name without "(Clone)"); an object leaves its list when
        /// handed out and comes back on ReturnObject.
        /// </summary>
        private readonly Dictionary<string, List<GameObject>> _gameObjects =
            new Dictionary<string, List<GameObject>>();

        /// <summary>
        /// Last spawn position of each object, node position raised by 0.4.
        /// </summary>
        private Dictionary<GameObject, Vector3> _spawnPositions = new Dictionary<GameObject, Vector3>();

        public NetServices()
        {
            
        }

        /// <summary>
        /// Set by Init, so the last instance to run Init is the one returned.
        /// </summary>
        public static NetServices Instance { get; protected set; }

        /// <summary>
        /// Adds coeff as a percentage of the base: base 200 with coeff 25 gives 200*25/100 + 200 =
        /// 250; coeff 0 keeps the base, a negative coeff lowers it.
        /// </summary>
        public static float CalculateCoeffDamage(float baseDamage, float coeff)
        {
            return (((baseDamage * coeff) / 100) + baseDamage);
        }

        public virtual void Init()
        {
            Instance = this;

            IsMainPlayer = All.CrossSettings.BattleSettings.Player.IsMain;


            // Connecting is asynchronous; the flow continues in OnConnectedToMaster.
            PhotonNetwork.ConnectUsingSettings(GameVersion);

            InitPool();

            _economic = GetComponent<Economic>();
           
        }

        /// <summary>
        /// Dictionary.Add throws if a handler with the same viewID is already registered.
        /// </summary>
        public void RegistratePlayObject(PlayerDataHandler handler)
        {
            _instantiatedGameObjects.Add(handler.PhotonView.viewID, handler);
        }

        /// <summary>
        /// An unknown id raises KeyNotFoundException, which is rethrown unchanged.
        /// </summary>
        public PlayerDataHandler GetDataHandler(int id)
        {
            try
            {
                return _instantiatedGameObjects[id];
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Polls once a second for up to 35 ticks; if no second player arrived by then, it leaves
        /// for the main menu.
        /// </summary>
        private IEnumerator ConnectPlayerProgress()
        {
            int timeOut = 35;
            isConnectProgressFinish = false;

            // Moves the loading bar to 70% while waiting for the opponent.
            LoadingBattel.SetProgress(0.7f);

            while (timeOut > 0 && !isConnectProgressFinish)
            {
                timeOut--;
                print(timeOut);
                yield return new WaitForSeconds(1);
            }
            if (!isConnectProgressFinish)
            {
                LoadToMenu();
            }
        }

        /// <summary>
        /// Called by name through Invoke, so the method name must match those strings.
        /// </summary>
        private void LoadToMenu()
        {
            LoadingBattel.GoToMenu();
            SceneManager.LoadSceneAsync("MainMenu");
        }

        /// <summary>
        /// Fires only when the room holds exactly two players and OnPlayerConnect has a subscriber;
        /// without a subscriber the flag stays false and the timeout still sends the player to the
        /// menu.
        /// </summary>
        public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
            if (PhotonNetwork.room.PlayerCount == 2 && OnPlayerConnect != null)
            {
                isConnectProgressFinish = true;
                OnPlayerConnect();
            }
        }

        /// <summary>
        /// Shows the disconnect panel and returns to the menu ten seconds later.
        /// </summary>
        public override void OnDisconnectedFromPhoton()
        {
            print("Я отключился от сервера");
            GameUiController.Instance.mc_ConnectEmptyPanel.label.text = Localizer.GetTextLocalize("IDisconnectPhoton");
            GameUiController.Instance.mc_ConnectEmptyPanel.gameObject.SetActive(true);
            Invoke("LoadToMenu", 10);
        }

        /// <summary>
        /// Same panel and ten-second return when the opponent leaves.
        /// </summary>
        public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
            GameUiController.Instance.mc_ConnectEmptyPanel.label.text = Localizer.GetTextLocalize("UserDisconnectPhoton");
            GameUiController.Instance.mc_ConnectEmptyPanel.gameObject.SetActive(true);
            Invoke("LoadToMenu", 10);
        }

        /// <summary>
        /// Starting the timeout before creating or joining bounds both paths; the room is
        /// invisible, so the second player can reach it only by its exact name.
        /// </summary>
        public override void OnConnectedToMaster()
        {
            StartCoroutine(ConnectPlayerProgress());
            if (IsMainPlayer)
            {
                PhotonNetwork.CreateRoom(All.CrossSettings.RoomName,
                    new RoomOptions {IsOpen = true, IsVisible = false},
                    TypedLobby.Default);
            }
            else
            {
                PhotonNetwork.JoinRoom(All.CrossSettings.RoomName);
            }
        }

        /// <summary>
        /// Each failed join schedules another attempt one second later, so joining repeats until it
        /// succeeds or the timeout coroutine leaves for the menu.
        /// </summary>
        public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
            Invoke("ReJoinRoomAfterWait", 1);
        }

        private void ReJoinRoomAfterWait()
        {
            PhotonNetwork.JoinRoom(All.CrossSettings.RoomName);
        }

        public override void OnReceivedRoomListUpdate()
        {
        }

        /// <summary>
        /// Raises OnStartGame on both clients; the joiner already sees two players here, while the
        /// creator gets OnPlayerConnect later from OnPhotonPlayerConnected.
        /// </summary>
        public override void OnJoinedRoom()
        {
            if (OnStartGame != null)
            {
                OnStartGame();
            }
            if (PhotonNetwork.room.PlayerCount == 2 && OnPlayerConnect != null)
            {
                isConnectProgressFinish = true;
                OnPlayerConnect();
            }
            if(!IsMainPlayer)
                return;

            StartCoroutine(Initor());
        }

        public override void OnCreatedRoom()
        {
            
        }

        protected virtual void OnGUI()
        {
        }

        /// <summary>
        /// In offline mode the upgrade runs directly instead of through an RPC.
        /// </summary>
        public virtual void UpgradeUnit(int prefabId)
        {
            var id = IsMainPlayer ? (byte) 0 : (byte) 1;

            if (PhotonNetwork.offlineMode)
            {
                UpgradeUnitRpc(id, prefabId);
                return;
            }

            photonView.RPC("UpgradeUnitRpc", PhotonTargets.All, id, prefabId);
        }


        /// <summary>
        /// Sends the bomb to all clients; every client plays the effect and only the main player
        /// applies damage.
        /// </summary>
        public virtual void Bomb(Vector3 place)
        {
            byte id = IsMainPlayer ? (byte) 0 : (byte) 1;

            photonView.RPC("BombExplose", PhotonTargets.All, id, place.x, place.z);
        }


        /// <summary>
        /// The damage text is shown only on the caster's screen, before the RPC goes out.
        /// </summary>
        public virtual void SmallBomb(Vector3 place)
        {
            byte id = IsMainPlayer ? (byte) 0 : (byte) 1;
            GameUiController.Instance.ActionTextPanel.Show(PlayerActionTextPanel.Text.Damage);
            photonView.RPC("SmallBombExplose", PhotonTargets.All, id, place.x, place.z);
        }

        /// <summary>
        /// Runs on every client: plays sound and pooled effect at height 5 and returns the effect
        /// to the pool after 3 seconds.
        /// </summary>
        [PunRPC]
        protected void SmallBombExplose(byte commandId, float posX, float posZ)
        {
            Vector3 pos = new Vector3(posX, 5, posZ);
            AudioPlayer.Instance.PlayInPosition(pos, "SmallBomb");
            
            var exp = EffectPool.Instance.GetFreeObject(ObjectEffect.SmallBomb);
            exp.transform.position = pos;
            exp.Play();
            Feature.Invoke(3, () =>
            {
                exp.Stop();
                EffectPool.Instance.ReturnObject(ObjectEffect.SmallBomb ,exp);
            });

            // Target changes are made only on the main player's client, so each hit is applied
            // once.
            if (!IsMainPlayer)
                return;

            // Fills the shared AttackData with 150 spell damage and the God parameter before the
            // loop uses it.
            PlayerSkills.AttackData.Attack = 150;
            PlayerSkills.AttackData.AttackType = AttackType.Spells;
            PlayerSkills.AttackData.Parametrs = new[] { AttackParametr.God };

            // Hits enemy non-building targets whose masked squared distance is below 100, a radius
            // of 10: offsets 6 and 7 give 36+49=85 and hit, 8 and 7 give 113 and miss.
            pos = pos.Mask(1, 0, 1);
            foreach (var target in TargetSystem.Targets.Where(t => t.CommandId!= commandId && !t.IsBuilding && 
                        ((t.DefendData.Target.transform.position.Mask(1,0,1) - pos).sqrMagnitude <
                         100)))
            {
                MergeAttack.SetDamage(PlayerSkills.AttackData, target.DefendData);
            }
        }


        public virtual void Attack(Vector3 place)
        {
            byte id = IsMainPlayer ? (byte) 0 : (byte) 1;

            GameUiController.Instance.ActionTextPanel.Show(PlayerActionTextPanel.Text.BuffAttack);
            
            photonView.RPC("AttackBuff", PhotonTargets.All, id, place.x, place.z);
        }

        public virtual void Armor(Vector3 place)
        {
            byte id = IsMainPlayer ? (byte) 0 : (byte) 1;

            GameUiController.Instance.ActionTextPanel.Show(PlayerActionTextPanel.Text.BuffDefence);
            
            photonView.RPC("ArmorBuff", PhotonTargets.All, id, place.x, place.z);
        }

        public virtual void Hill(Vector3 place)
        {
            byte id = IsMainPlayer ? (byte) 0 : (byte) 1;
            
            GameUiController.Instance.ActionTextPanel.Show(PlayerActionTextPanel.Text.Hill);
            
            photonView.RPC("Hill", PhotonTargets.All, id, place.x, place.z);
        }

        /// <summary>
        /// Upgrades every pooled object, in use or free, whose name contains the prefab's name,
        /// that belongs to the command and has an ObjectUpgrader; prefabId must index Prefabs.
        /// </summary>
        [PunRPC]
        protected void UpgradeUnitRpc(byte commandId, int prefabId)
        {

            var prefabName = Prefabs[prefabId].name;
            for (int i = 0; i < AllObjects.Count; i++)
            {
                if (!AllObjects[i].name.Contains(prefabName))
                    continue;
                var target = AllObjects[i].GetComponent<Target>();
                if (target == null || target.CommandId != commandId)
                    continue;

                var upgrader = target.GetComponent<ObjectUpgrader>();
                if (!upgrader)
                    continue;
                upgrader.Upgrade();
            }
        }

        /// <summary>
        /// Heals allied, living, non-building targets within radius 10, using zero attack so only
        /// the PlayerHeal skill takes effect.
        /// </summary>
        [PunRPC]
        protected void Hill(byte commandId, float posX, float posZ)
        {
            Vector3 pos = new Vector3(posX, 5, posZ);
            AudioPlayer.Instance.PlayInPosition(pos, "PlayerHill");
            
            var exp = EffectPool.Instance.GetFreeObject(ObjectEffect.PlayerHill);
            exp.transform.position = pos;
            exp.Play();
            Feature.Invoke(3, () =>
            {
                exp.Stop();
                EffectPool.Instance.ReturnObject(ObjectEffect.PlayerHill, exp);
            });

            if (!IsMainPlayer)
                return;
            PlayerSkills.AttackData.Attack = 0;
            PlayerSkills.AttackData.Parametrs = new AttackParametr[0];
            PlayerSkills.AttackData.AttackType = AttackType.Spells;

            pos = pos.Mask(1, 0, 1);


            foreach (var target in TargetSystem.Targets.Where(t => t.CommandId == commandId && t.Hp > 0 && !t.IsBuilding && 
                                                                   ((t.DefendData.Target.transform.position.Mask(1, 0, 1) - pos).sqrMagnitude <
                                                                    100)))
            {
                MergeAttack.SetSkillDamage(PlayerSkills.AttackData, target.DefendData, PlayerSkills.PlayerHeal);
            }
        }

        /// <summary>
        /// Uses its own AttackData of 100000 with God, so the shared PlayerSkills data is left as
        /// it was; affects enemy non-buildings within radius 10.
        /// </summary>
        [PunRPC]
        protected void BombExplose(byte commandId, float posX, float posZ)
        {
            Vector3 pos = new Vector3(posX, 5, posZ);
            AudioPlayer.Instance.PlayInPosition(pos, "PlayerHill");
            var exp = EffectPool.Instance.GetFreeObject( ObjectEffect.Bomb );
            exp.transform.position = pos;
            exp.Play();
            Feature.Invoke(3, () =>
            {
                exp.Stop();
                EffectPool.Instance.ReturnObject(ObjectEffect.Bomb ,exp);
            });

            if (!IsMainPlayer)
                return;

            AttackData data = new AttackData {Parametrs = new[] {AttackParametr.God}, Attack = 100000};

            pos = pos.Mask(1, 0, 1);

            foreach (var target in TargetSystem.Targets.Where(t => t.CommandId!= commandId && !t.IsBuilding && 
                        ((t.DefendData.Target.transform.position.Mask(1,0,1) - pos).sqrMagnitude <
                         100)))
            {
                MergeAttack.SetDamage(data,target.DefendData);
            }
        }


        /// <summary>
        /// Sound only, no pooled effect; applies both attack skills to each allied non-building
        /// within radius 10.
        /// </summary>
        [PunRPC]
        protected void AttackBuff(byte commandId, float posX, float posZ)
        {
            Vector3 pos = new Vector3(posX, 5, posZ);
            AudioPlayer.Instance.PlayInPosition(pos, "AttackAura");
            
            if (!IsMainPlayer)
                return;
            PlayerSkills.AttackData.Attack = 0;
            PlayerSkills.AttackData.Parametrs = new AttackParametr[0];
            PlayerSkills.AttackData.AttackType = AttackType.Spells;

            pos = pos.Mask(1, 0, 1);
            foreach (var target in TargetSystem.Targets.Where(t => t.CommandId == commandId && !t.IsBuilding && 
                        ((t.DefendData.Target.transform.position.Mask(1,0,1) - pos).sqrMagnitude <
                         100)))
            {
                MergeAttack.SetSkillDamage(PlayerSkills.AttackData, target.DefendData, PlayerSkills.PlauerAttack);
                MergeAttack.SetSkillDamage(PlayerSkills.AttackData, target.DefendData, PlayerSkills.PlayerAttack2);
            }
        }


        /// <summary>
        /// Same pattern as AttackBuff with the two armor skills.
        /// </summary>
        [PunRPC]
        protected void ArmorBuff(byte commandId, float posX, float posZ)
        {
            Vector3 pos = new Vector3(posX, 5, posZ);
            AudioPlayer.Instance.PlayInPosition(pos, "PlayerArmorAura");

            if (!IsMainPlayer)
                return;

            PlayerSkills.AttackData.Attack = 0;
            PlayerSkills.AttackData.Parametrs = new AttackParametr[0];
            PlayerSkills.AttackData.AttackType = AttackType.Spells;

            pos = pos.Mask(1, 0, 1);
            foreach (var target in TargetSystem.Targets.Where(t => t.CommandId == commandId && !t.IsBuilding && 
                        ((t.DefendData.Target.transform.position.Mask(1,0,1) - pos).sqrMagnitude <
                         100)))
            {
                MergeAttack.SetSkillDamage(PlayerSkills.AttackData, target.DefendData, PlayerSkills.PlayerArmor);
                MergeAttack.SetSkillDamage(PlayerSkills.AttackData, target.DefendData, PlayerSkills.PlayerArmor2);
            }
        }

        /// <summary>
        /// Forwards a remote call to Component.SendMessage on this GameObject; type 0 sends no
        /// argument, type 1 rebuilds a BuildingPlacer.Index from the bytes, any other type sends
        /// null as the argument.
        /// </summary>
        [PunRPC]
        public void SendMessage(string func, byte type, byte[] msg)
        {
            object obj = null;

            switch (type)
            {
                case 0:
                    base.SendMessage(func);
                    return;
                case 1:
                    ControllComponents.BuildingPlacer.Index index = new ControllComponents.BuildingPlacer.Index();
                    index.Deserialize(msg);
                    obj = index;
                    break;
            }
            base.SendMessage(func, obj);
        }

        /// <summary>
        /// Targets all clients, so the sender restarts too.
        /// </summary>
        public void Restart()
        {
            photonView.RPC("RestartMessage", PhotonTargets.All);
        }

        [PunRPC]
        private void RestartMessage()
        {
            Resrart.StartRestart();
        }

        /// <summary>
        /// Writing appends each handler's first count bytes of Buffer, then for each non-empty
        /// effect buffer a marker byte, a count byte and one byte per effect; buffers are cleared
        /// after writing so each effect is sent once.
        /// </summary>
        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            if (stream.isWriting)
            {
                int count = 0;
                List<byte> buffer = new List<byte>(1200);
                foreach (var handler in _instantiatedGameObjects.Values)
                {
                    count = handler.SendData();

                    for (int i = 0; i < count; i++)
                    {
                        buffer.Add(handler.Buffer[i]);
                    }

                    if (handler.EffectController != null)
                    {
                        if (handler.EffectController.TargetEffectsBuffer.Count > 0)
                        {
                            buffer.Add((byte) ObjectStateId.Effects);
                            buffer.Add((byte) handler.EffectController.TargetEffectsBuffer.Count);
                            for (int i = 0; i < handler.EffectController.TargetEffectsBuffer.Count; i++)
                            {
                                buffer.Add((byte) handler.EffectController.TargetEffectsBuffer[i]);
                            }
                            handler.EffectController.TargetEffectsBuffer.Clear();
                        }
                        if (handler.EffectController.UsedEffectsBuffer.Count > 0)
                        {
                            buffer.Add((byte) ObjectStateId.UseEffects);
                            buffer.Add((byte) handler.EffectController.UsedEffectsBuffer.Count);
                            for (int i = 0; i < handler.EffectController.UsedEffectsBuffer.Count; i++)
                            {
                                buffer.Add((byte) handler.EffectController.UsedEffectsBuffer[i]);
                            }
                            handler.EffectController.UsedEffectsBuffer.Clear();
                        }

                    }
                }

                stream.SendNext(buffer.ToArray());
            }
            else
            {
                // The sender's timestamp is kept in a static field read by all handlers.
                PlayerDataHandler.Timespan = (float) info.timestamp;
                byte[] array = (byte[]) stream.ReceiveNext();
                ObjectStateId state;
                int id = 0;
                byte effectCount = 0;
                // The loop reads a block id at i and advances i by the block's size.
                for (int i = 0; i < array.Length;)
                {
                    PlayerDataHandler.DeserealizeBlock(out state, array, ref i);

                    if (state == ObjectStateId.ObjectType)
                    {
                        PlayerDataHandler.DeserealizeBlock(out id, array, ref i);
                        try
                        {
                            // GetData gets the offset by value and does not move i, so the switch
                            // below steps over that handler's blocks by their fixed sizes; a
                            // missing id is ignored and its bytes are still skipped.
                            _instantiatedGameObjects[id].GetData(array, i);
                        }
                        catch (Exception)
                        {
                        }
                        continue;
                    }

                    switch (state)
                    {
                        case ObjectStateId.Velocity:
                            i += 8;
                            break;
                        case ObjectStateId.CommandId:
                            i += 1;
                            break;
                        case ObjectStateId.Hp:
                            i += 4;
                            break;
                        case ObjectStateId.Position:
                            i += 8;
                            break;
                        case ObjectStateId.IsAttack:
                            i += 1;
                            break;
                        case ObjectStateId.TargetId:
                            i += 4;
                            break;
                        // An effect block is a count byte and that many ids: with count 3, i moves
                        // past the count and then 3 more bytes.
                        case ObjectStateId.Effects:
                            PlayerDataHandler.DeserealizeBlock(out effectCount, array, ref i);
                            i += effectCount;
                            break;
                        case ObjectStateId.UseEffects:
                            PlayerDataHandler.DeserealizeBlock(out effectCount, array, ref i);
                            i += effectCount;
                            break;
                    }
                }
            }
        }

        #region Events

        /// <summary>
        /// Raised when this client joins the room.
        /// </summary>
        public event Action OnStartGame;

        /// <summary>
        /// Raised after each object is handed out by GetFreeObject.
        /// </summary>
        public event Action<GameObject> OnSpavnObject;

        /// <summary>
        /// Raised in RPCLoose with the id of the losing command.
        /// </summary>
        public event Action<byte> CommandLoose;

        /// <summary>
        /// Raised when the room holds two players.
        /// </summary>
        public event Action OnPlayerConnect;

        /// <summary>
        /// Raised after an object is returned to the pool.
        /// </summary>
        public event Action<GameObject> OnReturnObject;

        /// <summary>
        /// Lets subclasses raise the event, as it cannot be invoked outside this class.
        /// </summary>
        protected void InvokeOnPlayerConnect()
        {
            if (OnPlayerConnect != null)
                OnPlayerConnect();
        }

        protected void InvokeStartGame()
        {
            if (OnStartGame != null)
            {
                OnStartGame();
            }
        }

        #endregion

        #region IObjectsPooller implementation

        public List<GameObject> AllObjects
        {
            get { return _allObj; }
            set { _allObj = value; }
        }

        public List<GameObject> NotInUseObjects { get; set; }


        protected IEnumerator Initor()
        {
            yield break;
        }

        /// <summary>
        /// Adds to AllObjects and to the free list for its key, broadcasts Init to the object and
        /// its children and parks it at the hold position.
        /// </summary>
        public void AddObject(GameObject @object)
        {
            AllObjects.Add(@object);

            string key = NameToKey(@object.name);

            if (!_gameObjects.ContainsKey(key))
            {
                _gameObjects[key] = new List<GameObject>();
            }
            _gameObjects[key].Add(@object);

            @object.BroadcastMessage("Init");

            @object.transform.position = _holdPos;
        }

        /// <summary>
        /// Removes only from the free list; the object stays in AllObjects, and an unknown key
        /// throws.
        /// </summary>
        public void RemoveObject(GameObject @object)
        {
            _gameObjects[NameToKey(@object.name)].Remove(@object);
        }

        /// <summary>
        /// Always throws; callers must use the overloads that take name, command and position.
        /// </summary>
        public GameObject GetFreeObject()
        {
            throw new NotImplementedException("use costom GetFreeObject");
        }

        /// <summary>
        /// Each object must be returned once; the list does not check for duplicates, and a
        /// duplicate would be handed out twice.
        /// </summary>
        public void ReturnObject(GameObject @object)
        {
            _gameObjects[NameToKey(@object.name)].Add(@object);
            if (OnReturnObject != null)
                OnReturnObject(@object);
            @object.transform.position = _holdPos;
        }


        #endregion

        /// <summary>
        /// Turns "X(Clone)" into "X", so instances and prefabs share one key.
        /// </summary>
        public static string NameToKey(string objName)
        {
            return objName.Replace("(Clone)", string.Empty);
        }

        /// <summary>
        /// Finds the grid cell under the position and spawns there, then puts back the exact x and
        /// z while keeping the height set by the other overload.
        /// </summary>
        public GameObject GetFreeObject(string objName, byte commandId, Vector3 position, Quaternion rotation, bool isClone = false)
        {
            var gridIndex = GridBuilder.Instance.Grid.GetNode(position).Index;
            var node = GridBuilder.Instance.Grid.GetNode(gridIndex);
            if (node.Neighbors.All(pathNode => pathNode.IsLock))
            {
               print("WTF"); 
            }

            var spawned = GetFreeObject(objName, commandId, gridIndex, rotation, isClone);
            spawned.transform.position = new Vector3(position.x, spawned.transform.position.y, position.z);
            return spawned;
        }

        /// <summary>
        /// Takes the first free object for the key, instantiating one over the network when the
        /// list is missing or empty, then sets stats, team, cell and position.
        /// </summary>
        public GameObject GetFreeObject(string objName, byte commandId, HexPathfinding.Index gridIndex, Quaternion rotation, bool isClone = false)
        {
            string key = NameToKey(objName);
            PathNode node = GridBuilder.Instance.Grid.GetNode(gridIndex);

            if (!_gameObjects.ContainsKey(key) || _gameObjects[key] == null || _gameObjects[key].Count == 0)
            {
                AddObject(PhotonNetwork.Instantiate(key, _holdPos, Quaternion.identity, 0));
            }

            GameObject spawned = _gameObjects[key][0];
            _gameObjects[key].RemoveAt(0);

            ObjectStats objectStats = spawned.GetComponent<ObjectStats>();
            var unitUpgrade = All.CrossSettings.BattleSettings.GetUnitUpgrade(commandId, objName);
            //Получаем статы,  если это спецо юнит 

            if (unitUpgrade.UnitStats != null)
            {
                // With coef 50 a base hp of 400 becomes 600; damage values scale the same way.
                objectStats.hp = CalculateCoeffDamage(unitUpgrade.UnitStats.hp, unitUpgrade.Coef);
                objectStats.minDamage = CalculateCoeffDamage(unitUpgrade.UnitStats.minDamage, unitUpgrade.Coef);
                objectStats.maxDamage = CalculateCoeffDamage(unitUpgrade.UnitStats.maxDamage, unitUpgrade.Coef);
            }
            // Sent whether or not UnitStats exists; objects without a ScaleStats handler ignore
            // it.
            spawned.SendMessage("ScaleStats", unitUpgrade.Coef, SendMessageOptions.DontRequireReceiver);

            Target target = spawned.GetComponent<Target>();

            target.CommandId = commandId;
            target.Hex = node;
            target.TalismanType = unitUpgrade.colorTalisman;
            target.unit_level_virtual = LvlUnitGame.ConvertLevel(unitUpgrade.colorTalisman, unitUpgrade.unit_level);

            target.isInitComplete = true;
            target.isClone_forFixBug = isClone;

            // Places the object 0.4 above the cell's node position.
            spawned.transform.position = node.Position + new Vector3(0, 0.4f, 0);
            spawned.transform.rotation = rotation;

            // Needs _economic, which is set only in Init.
            _economic.OnBuild(spawned);

            BasicPlayerController player = spawned.GetComponent<BasicPlayerController>();
            if (player != null)
            {
                player.ReinitPlayer();
            }

            _spawnPositions[spawned] = node.Position + new Vector3(0, 0.4f, 0); //это для починки бага, что они спамят туда-сюда

            if (OnSpavnObject != null)
                OnSpavnObject(spawned);
            return spawned;
        }

        /// <summary>
        /// Loads the stats asset from Resources by the object's key on each call.
        /// </summary>
        public ObjectStats GetStats(string objName)
        {
            objName = NameToKey(objName);

            return Resources.Load<ObjectStats>(objName);
        }

        protected void InitPool()
        {
            for (int k = 0; k < 0; k++)
            {
                for (int i = 0; i < Prefabs.Length; i++)
                {
                    AddObject(PhotonNetwork.Instantiate(Prefabs[i].name, _holdPos, Quaternion.identity, 0));
                }
            }
        }
        
        /// <summary>
        /// commandId is the losing side: the local player wins when the loser is the other command
        /// (main player is 0), e.g. loser 1 on the main client gives Won.
        /// </summary>
        public void OnCommandLoose(byte commandId)
        {
            if ((commandId == 1 && IsMainPlayer == true) || (commandId == 0 && IsMainPlayer == false))
            {
                AnalitycsBattle.Instance.SetLevelPlayState(AnalitycsBattle.LevelPlayState.Won);    
            }
            else
            {
                AnalitycsBattle.Instance.SetLevelPlayState(AnalitycsBattle.LevelPlayState.Lost);
            }
            
            
            if (!PhotonNetwork.offlineMode)
            {
                // Online, every client, this one included, runs RPCLoose and sets the play state
                // again.
                photonView.RPC("RPCLoose", PhotonTargets.All, commandId);
            }
            else
            {
                RPCLoose(commandId);
            }
        }

        /// <summary>
        /// Does nothing without a CommandLoose subscriber; otherwise records the result, parks the
        /// losing command's first castle at (100,100,100) and stops every handler's controller.
        /// </summary>
        [PunRPC]
        private void RPCLoose(byte commandId)
        {
            if (CommandLoose == null)
                return;
            
            CommandLoose.Invoke(commandId);
            
            if ((commandId == 1 && IsMainPlayer == true) || (commandId == 0 && IsMainPlayer == false))
            {
                AnalitycsBattle.Instance.SetLevelPlayState(AnalitycsBattle.LevelPlayState.Won);    
            }
            else
            {
                AnalitycsBattle.Instance.SetLevelPlayState(AnalitycsBattle.LevelPlayState.Lost);
            }
            
            foreach (var instantiatedGameObject in _instantiatedGameObjects)
            {
                if(!instantiatedGameObject.Value.name.Contains("Castle"))
                    continue;

                if (instantiatedGameObject.Value.GetComponent<Target>().CommandId == commandId)
                {
                    instantiatedGameObject.Value.transform.position = new Vector3(100,100,100);
                    break;
                }
            }

            foreach (var entry in _instantiatedGameObjects)
            {
                try
                {
                    // Handlers without a BasicPlayerController throw here and are skipped.
                    entry.Value.GetComponent<BasicPlayerController>().StopGame();
                }
                catch
                {
                }
            }
        }
    }
}
