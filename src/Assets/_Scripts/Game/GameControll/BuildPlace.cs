/*
 * Lets the local player pick a grid cell and a building, spawns the building through NetServices,
 * and sets up both castles and four towers when a game starts. BuildGrid places pooled colliders
 * on the cells BuildingPlacer.GetGrid returns for this team, names them after their cell index,
 * and disables CameraMove. _ChoosePlace then waits for a click, raycasts, and on a grid hit turns
 * the collider name back into _buildIndex and opens the race panel. StartBuild, called with the
 * chosen BuildData, charges the cost through Economic and builds at _buildIndex: directly on the
 * main player, or by an RPC to the master client otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.ControllComponents;
using Assets._Scripts.Game.GamePlayer;
using Assets._Scripts.Game.HexPathfinding;
using Assets._Scripts.Game.Ui;
using UnityEngine;

namespace Assets._Scripts.Game.GameControll
{
    internal class BuildPlace : Photon.MonoBehaviour, IInitializable
    {

        public static BuildPlace Instance;
        public List<string> BuildingNames;
        public int PoolCount;
        public Collider Prefab;

        private BuildingPlacer _buildingPlacer;
        private Transform _building;
        private CameraMove _cameraMove;
        [SerializeField]
        private byte _commandId;

        /// <summary>
        /// Grid marker colliders made once in Init; BuildGrid needs at least as many markers as the
        /// cells it shows.
        /// </summary>
        private Collider[] _pool;
        private Vector3 _holdPlace = new Vector3(100, 100, 100);
        private string _buildingName;
        private BuildingPlacer.Index _buildIndex;
        private UserData.RaceType _race;
        private bool isOpenBuildGrid;

        private BuildData _buildingData;

        public void Init()
        {
            Instance = this;
            _race = CrossSettings.BattleSettings.Player.Race;
            _buildingPlacer = GetComponent<BuildingPlacer>();
            _cameraMove = GetComponent<CameraMove>();
            NetServices.Instance.OnStartGame += Instance_OnStartGame;
            _pool = new Collider[PoolCount];
            for (int i = 0; i < PoolCount; i++)
            {
                _pool[i] = Instantiate(Prefab);
                _pool[i].transform.position = _holdPlace;
            }
            NetServices.Instance.OnReturnObject += Instance_OnReturnObject;
        }

        void Instance_OnReturnObject(GameObject obj)
        {
            var target = obj.GetComponent<Target>();
            
            if (!target)
                return;
            if(!target.IsBuilding)
                return;
            // When a building is taken back into the pool, every client is told to clear its grid
            // cell, identified by the serialized index for the building's team and position.
            NetServices.Instance.photonView.RPC("SendMessage", PhotonTargets.All, "ClearPoint", (byte)1, _buildingPlacer.GetIndex(target.CommandId, obj.transform.position).Serialize());
        }

        private void Start()
        {
        }

        private void Instance_OnStartGame()
        {
            GridBuilder.Instance.Grid.DistancePositionFinding = new DistancePositionFinding(GridBuilder.Instance.Grid);
            _commandId = (byte)(NetServices.Instance.IsMainPlayer ? 0 : 1);
            // The other client only makes a far-off placeholder cube as _building; the castles and
            // towers are spawned by the main player alone.
            if (!NetServices.Instance.IsMainPlayer)
            {
                _building = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
                _building.position = new Vector3(300, 300, 300);
                return;
            }

            string first_cassle_name, first_tower_name;
            string second_cassle_name, second_tower_name;

            first_cassle_name = CrossSettings.BattleSettings.Player.GetNameCastle();
            first_tower_name = CrossSettings.BattleSettings.Player.GetNameTower();
            second_cassle_name = CrossSettings.BattleSettings.Opponent.GetNameCastle();
            second_tower_name = CrossSettings.BattleSettings.Opponent.GetNameTower();

            _building = NetServices.Instance.GetFreeObject(first_cassle_name, 0, this._buildingPlacer.GetStartPoint(0),
                Quaternion.identity, false).transform;
            // Each castle is snapped to the grid cell of its start point, then lifted to height
            // 3.4. Its destruction reports that team as losing.
            _buildingPlacer.Place(_building, 0, _buildingPlacer.GetIndex(0, _building.position));
            _building.transform.position = new Vector3(_building.transform.position.x, 3.4f, _building.transform.position.z);
            var deathScript = _building.GetComponent<DeathAction>();
            deathScript.ComplateEvent += _ => NetServices.Instance.OnCommandLoose(0);

            _building = NetServices.Instance.GetFreeObject(second_cassle_name, 1, _buildingPlacer.GetStartPoint(1), Quaternion.Euler(0, 160, 0), false).transform;
            _buildingPlacer.Place(_building, 1, _buildingPlacer.GetIndex(1, _building.position));
            _building.transform.position = new Vector3(_building.transform.position.x, 3.4f, _building.transform.position.z);
            var deathScript2 = _building.GetComponent<DeathAction>();
            deathScript2.ComplateEvent += _ => NetServices.Instance.OnCommandLoose(1);

            // Towers go to fixed cell indexes, two per team.
            NetServices.Instance.GetFreeObject(first_tower_name, 0, new Index(69, 46), Quaternion.Euler(0, 50, 0), false);
            NetServices.Instance.GetFreeObject(first_tower_name, 0, new Index(72, 50), Quaternion.Euler(0, 40, 0), false);

            NetServices.Instance.GetFreeObject(second_tower_name, 1, new Index(35, 63), Quaternion.Euler(0, 40, 0), false);
            NetServices.Instance.GetFreeObject(second_tower_name, 1, new Index(37, 67), Quaternion.Euler(0, 50, 0), false);
        }



        [PunRPC]
        public void Build(int id, int x, int z, byte commandId)
        {
            // BuildingPlacer.Place takes the cell and returns where the building is spawned.
            _building = NetServices.Instance.GetFreeObject(BuildingNames[id], commandId, _buildingPlacer.Place(new BuildingPlacer.Index(x, z, commandId)), Quaternion.identity, false).transform;
        }

        public void StopPlace()
        {
            _buildingPlacer.StopPlace();
            // Removes _building over the network and ends any running coroutine, such as
            // _ChoosePlace.
            PhotonNetwork.Destroy(_building.gameObject);
            StopAllCoroutines();
           
        }
        public void BuildGrid()
        {
            // Ignored while the grid is already shown, so the markers and the click coroutine are
            // not started twice.
            if (isOpenBuildGrid)
            {
                return;
            }
            isOpenBuildGrid = true;
            // Camera scrolling is off while a cell is being chosen, so the input does not also
            // move the view.
            _cameraMove.enabled = false;
            var cells = _buildingPlacer.GetGrid(_commandId);
            for (int i = 0; i < cells.Count; i++)
            {
                _pool[i].transform.position = new Vector3(cells[i].x, 3.5f, cells[i].z);
                // The name carries the cell index, for example "12 7", which _ChoosePlace parses
                // back.
                _pool[i].name = cells[i].index.x + " " + cells[i].index.z;
            }
            StartCoroutine(_ChoosePlace());
            
        }
        public IEnumerator _ChoosePlace()
        {
            // Waits frame by frame for the first left mouse press anywhere.
            while (!Input.GetMouseButtonDown(0))
            {
                yield return null;
            }

            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                // On a marker hit the camera stays disabled until StartBuild enables it; a miss
                // re-enables it at once.
                if (hit.transform.CompareTag("BuildGrid"))
                {
                    var names = hit.transform.name.Split(' ');
                    // Example: a marker named "12 7" gives x 12 and z 7, while commandId is left
                    // at its default here.
                    _buildIndex = new BuildingPlacer.Index { x = int.Parse(names[0]), z = int.Parse(names[1]) };
                    ShowBuildings();
                }
                else _cameraMove.enabled = true;
            }
            else _cameraMove.enabled = true;
            // All markers return to the hold place, whatever was hit.
            for (int i = 0; i < _pool.Length; i++)
            {
                _pool[i].transform.position = _holdPlace;
            }
            isOpenBuildGrid = false;
        }


        public void TutorBuild()
        {
            // A fixed cell is used by the tutorial instead of a click.
            _buildIndex = new BuildingPlacer.Index { x = 2, z = 0 };
            _cameraMove.enabled = true;
            ShowBuildings();
        }
        private void ShowBuildings()
        {
            GameUiController.Instance.ShowRacePanel(_race);
        }

        public void OnRaceChange(int i)
        {
            _race = (UserData.RaceType) i;
        }

        public void StartBuild(BuildData buildingData)
        {
            _buildingName = buildingData.UnitName;
            _buildingData = buildingData;
            GameUiController.Instance.HideRacePanel();
            _cameraMove.enabled = true;
            var economic = GetComponent<Economic>();
            // Both costs are deducted as new totals before the building is placed, and Economic
            // sends the change to the other clients.
            economic.ChangeCommandCoins(_commandId, economic.CommandCoins[_commandId] - _buildingData.GoldCost);
            economic.ChangeCommandBattlePoints(_commandId, economic.CommandBattlePoints[_commandId] - _buildingData.BattlePointCost);
            var i = 0;
            // Finds the first entry of BuildingNames contained in UnitName; for example,
            // "BarracksLevel2" matches "Barracks". If none matches, i ends at BuildingNames.Count.
            for(; i < BuildingNames.Count; i++)
            {
                if (_buildingName.Contains(BuildingNames[i]))
                {
                    break;
                }
            }
            if (NetServices.Instance.IsMainPlayer)
            {
                Build(i, _buildIndex.x, _buildIndex.z, _commandId);
            }
            else
            {
                // The other client asks the master client to build, then records the cell locally
                // through SetPoint with its own team set on the index.
                photonView.RPC("Build", PhotonTargets.MasterClient, i, _buildIndex.x, _buildIndex.z, _commandId);
                _buildIndex.commandId = _commandId;
                _buildingPlacer.SetPoint(_buildIndex);
            }
        }

        public void OnClose(bool isComfirm)
        {
          
        }
    }
}
