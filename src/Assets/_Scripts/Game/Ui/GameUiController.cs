/*
 * Drives the battle scene's UI: it hooks network connect and loss events, tracks which panels are
 * open, shows tutorial hints and turns taps into skill casts or unit info. Update is the input
 * hub. While any skill is selected it only casts or cancels. Otherwise it does nothing while a
 * registered panel is open, and else handles Escape and unit picking. Init must run before
 * anything uses Instance, since HederPanel starts its slide coroutines on it. Tutorial progress is
 * kept in PlayerPrefs across sessions.
 */
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.ControllComponents;
using Assets._Scripts.Game.GameControll;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets._Scripts.Game.Ui {
	[Serializable]
	public class TutorialObject {
		public string editor_key;
		public GameObject tutorial_object;
	}
	class GameUiController : MonoBehaviour, IInitializable {
		public static GameUiController Instance;

		[SerializeField]
		CameraMove _cameraMove;

		[SerializeField]
		private List<Sprite> listColorsFramesUnit = new List<Sprite>();

		public ConnectEmptyPanel mc_ConnectEmptyPanel;
		public BuildPanelController mc_BuildPanelController;
		public CharInfoPanel CharInfoPanel;

		public Economic Economic;

		public Animator Preloader;
		public Animator WinPanel;
		public Animator LoosePanel;

		public HederPanel HederPanel;
		public SettingsPanel SettingsPanel;
		public PlayerActionTextPanel ActionTextPanel;

		public GameObject TimerObject;

		public Text player_name_txt;
		public Text opponent_name_txt;
		public Material[] ColorTitulSimbols;

		public List<TutorialObject> listTutorialObjects = new List<TutorialObject>();

		[Space(10)]
		Action<byte, float> _onUpdate;
		IPanel _panel;
		/// <summary>
		/// Holds panels that have finished showing and not yet hidden; Registrate's callbacks fill
		/// it. A non-empty list blocks Update's Escape and unit-picking handling.
		/// </summary>
		List<IPanel> _openPanels = new List<IPanel>();

		LayerMask _groundLayerMask;

		
		[SerializeField]
		UserSkil smallBomb, attack, armor, hill;

		Transform _pressedUnit;
		Vector3 _pressPosition;
		/// <summary>
		/// Frame of the last skill button press, so Update can tell that press apart from a later
		/// cancelling tap.
		/// </summary>
		int _clickFrame;

		int sleep_timeout_cache;

		bool isTutorialComplete;

		public void Init() {
			Instance = this;

			_groundLayerMask = LayerMask.GetMask("Ground");

			// On connect it hides the preloader, shows the battle-start text, stores a non-empty
			// room name under HashRoomKey and fills both name labels.
			NetServices.Instance.OnPlayerConnect += () => {
				Preloader.SetTrigger("hide");
				LoadingBattel.SetProgress(1f);

				ActionTextPanel.Show(PlayerActionTextPanel.Text.BattleStart);

				if (!string.IsNullOrEmpty(CrossSettings.RoomName)) {
					PlayerPrefs.SetString("HashRoomKey", CrossSettings.RoomName);
				}

				player_name_txt.text = CrossSettings.PlayerName;
				opponent_name_txt.text = CrossSettings.OpponentName;
			};

			mc_BuildPanelController.Panel.Init();
			CharInfoPanel.Init();
			HederPanel.Init();
			ActionTextPanel.Init();

			Registrate(mc_BuildPanelController.Panel);

			// The result panel appears 3 seconds after the loss event, and GameFinishAction waits
			// 3 more seconds before exiting, so the scene leaves about 6 seconds after a loss.
			NetServices.Instance.CommandLoose += (byte id) => {
				Feature.Invoke(3, () => {
					GameFinishAction(id);
				});
			};

			CheckTutorialObjects(-1);

			Economic.OnCoinCountUpdate += UpdateCoinBalance;
		}

		/// <summary>
		/// _id is the command that lost. The local player is command 0 when main and 1 otherwise,
		/// so a loss by the other command shows WinPanel; for example, _id 0 on the non-main client
		/// is a win. The exit is scheduled 3 seconds out either way.
		/// </summary>
		public void GameFinishAction(byte _id) {
			Feature.Invoke(3, () => {
				ExitGame();
			});

			if ((_id == 0 && !NetServices.Instance.IsMainPlayer) || (_id == 1 && NetServices.Instance.IsMainPlayer)) {
				//Win 
				WinPanel.gameObject.SetActive(true);
			} else {
				LoosePanel.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Starts the menu transition, then loads MainMenu half a second later through ShowLoader,
		/// which is invoked by name.
		/// </summary>
		public void ExitGame() {
			LoadingBattel.GoToMenu();
			Invoke("ShowLoader", 0.5f);
		}

		public void ShowLoader() {
			SceneManager.LoadSceneAsync("MainMenu");

		}

		/// <summary>
		/// Ties a panel's completed show and hide to camera control and _openPanels. While the
		/// panel is shown the camera can't be moved by the player, and the unit info panel is
		/// closed.
		/// </summary>
		private void Registrate(UiPanel panel) {
			panel.OnHideComplate += () => {
				_cameraMove.enabled = true;
				_openPanels.Remove(panel);
			};

			panel.OnShowComplate += () => {
				_cameraMove.enabled = false;
				_openPanels.Add(panel);
				CharInfoPanel.Hide();
			};
		}

		/// <summary>
		/// Only the local command's balance counts; at 280 coins or more the startup tutorial check
		/// (-1) runs again.
		/// </summary>
		public void UpdateCoinBalance(byte _commandId, float _coin) {
			if ((NetServices.Instance.IsMainPlayer && _commandId == 0) || (!NetServices.Instance.IsMainPlayer && _commandId == 1)) {
				if (_coin >= 280) {
					CheckTutorialObjects(-1);
				}
			}
		}

		/// <summary>
		/// -1 is the idle check, -2 marks a grid opening, and any higher id is a build-panel step.
		/// Every hint is hidden first. The stored build step is raised to _id if higher and never
		/// lowered. Example: stored 0, called with 1, stores 1 and shows hint 2. The list needs at
		/// least four entries.
		/// </summary>
		public void CheckTutorialObjects(int _id) {
			if (isTutorialComplete)
				return;

			foreach (var item in listTutorialObjects) {
				item.tutorial_object.SetActive(false);
			}

			if (PlayerPrefs.GetInt("tutorial_build_panel", 0) < _id) {
				PlayerPrefs.SetInt("tutorial_build_panel", _id);
			}

			if (_id == -2) {
				PlayerPrefs.SetInt("tutorial_open_grid", PlayerPrefs.GetInt("tutorial_open_grid", 0) + 1);
			}

			// With -1 and the build panel closed, hint 3 shows until the grid has been opened 8
			// times, and the tutorial is marked done at build step 2 with 8 openings. Every other
			// case, -2 included, shows hint 0, 2 or 1 for stored step 0, 1 or 2.
			if (_id == -1 && !mc_BuildPanelController.gameObject.activeSelf) {
				if (PlayerPrefs.GetInt("tutorial_open_grid", 0) < 8 && !isTutorialComplete)
					listTutorialObjects[3].tutorial_object.SetActive(true);

				if (PlayerPrefs.GetInt("tutorial_build_panel", 0) == 2 && PlayerPrefs.GetInt("tutorial_open_grid", 0) >= 8) {
					isTutorialComplete = true;
				}
			} else {
				if (PlayerPrefs.GetInt("tutorial_build_panel", 0) == 0) {
					listTutorialObjects[0].tutorial_object.SetActive(true);
				} else if (PlayerPrefs.GetInt("tutorial_build_panel", 0) == 1) {
					listTutorialObjects[2].tutorial_object.SetActive(true);
				} else if (PlayerPrefs.GetInt("tutorial_build_panel", 0) == 2) {
					listTutorialObjects[1].tutorial_object.SetActive(true);
				}
			}
		}

		public void ViewBuildGrid() {
			CheckTutorialObjects(-2);

			BuildPlace.Instance.BuildGrid();
			StartCoroutine(_MoveCameraToHome());
		}

		/// <summary>
		/// Glides the camera toward minPos for the main player and maxPos otherwise, with player
		/// control off meanwhile. The z gap times -100 goes to Scroll in pieces. Each frame scrolls
		/// the fraction time of what remains and keeps the rest, so the first frame (time 0) moves
		/// nothing, and the loop ends after about one second.
		/// </summary>
		private IEnumerator _MoveCameraToHome() {
			_cameraMove.enabled = false;
			float startPos = Camera.main.transform.position.z;
			float endPos = NetServices.Instance.IsMainPlayer ? _cameraMove.minPos.z : _cameraMove.maxPos.z;
			float distance = (endPos - startPos) * -100;

			for (float time = 0; time < 1; time += Time.deltaTime) {
				float dist = distance * time;
				distance -= dist;
				_cameraMove.Scroll(dist);
				yield return null;
			}
			_cameraMove.enabled = true;
		}

		[Serializable]
		public class RaceBuildPanel {
			public UserData.RaceType Race;
			public UiPanel Panel;

			[NonSerialized]
			public BuildData[] BuildDatas;
		}
		/// <summary>
		/// Fills the build panel for the race before showing it; the panel's show completion then
		/// runs through Registrate's callback.
		/// </summary>
		public void ShowRacePanel(UserData.RaceType raceName) {
			mc_BuildPanelController.InitPanel(raceName);
			mc_BuildPanelController.Panel.Show();
		}

		public void HideRacePanel() {
			mc_BuildPanelController.Panel.Hide();
		}

		/// <summary>
		/// HederPanel ignores Show and Hide while it is still sliding, so a click mid-slide changes
		/// nothing.
		/// </summary>
		public void OpponentInfoClick() {
			if (HederPanel.IsOpen) {
				HederPanel.Hide();
			} else {
				HederPanel.Show();
			}
		}

		public void SettingsBtn_Click() {
			SettingsPanel.Open();
		}

		public void SettingsPanelClick() {

		}

		public void BobmButtonClick() {
		}

		public void SmallBobmButtonClick() {
			SkillClick(smallBomb);
		}

		public void ArmourButtonClick() {
			SkillClick(armor);
		}

		public void HillButtonClick() {
			SkillClick(hill);
		}

		public void AttackButtonClick() {
			SkillClick(attack);
		}

		/// <summary>
		/// Toggles the skill unless it can't be selected now, and records the frame so Update
		/// ignores the release of this same press.
		/// </summary>
		void SkillClick(UserSkil userSkil) {
			print(userSkil.Button.name);
			if (!userSkil.IsCanSelect)
				return;
			if (userSkil.IsSelect) {
				userSkil.Unselect();
			} else {
				userSkil.Select();
			}
			_clickFrame = Time.frameCount;
		}

		/// <summary>
		/// Maps the five unit colors to entries 0 to 4 of listColorsFramesUnit, so the list needs
		/// five sprites; any other color gets null.
		/// </summary>
		public Sprite GetColorFrame(UserData.ColorType _col_type) {
			if (_col_type == UserData.ColorType.Green)
				return listColorsFramesUnit[0];

			if (_col_type == UserData.ColorType.Blue)
				return listColorsFramesUnit[1];

			if (_col_type == UserData.ColorType.Purple)
				return listColorsFramesUnit[2];

			if (_col_type == UserData.ColorType.Orange)
				return listColorsFramesUnit[3];

			if (_col_type == UserData.ColorType.Red)
				return listColorsFramesUnit[4];

			return null;
		}

		void Update() {
			if (Instance == null)
				return;

			// Each spell's cooldown counts up toward its RollbackTime; a cast sets it back to 0.
			smallBomb.Time += Time.deltaTime;
			attack.Time += Time.deltaTime;
			armor.Time += Time.deltaTime;
			hill.Time += Time.deltaTime;

			// While a skill is selected, only casting or cancelling is handled and the method
			// returns early, so Escape and unit picking are skipped.
			if (smallBomb.IsSelect || attack.IsSelect || armor.IsSelect || hill.IsSelect) {
				if (Input.GetMouseButtonUp(0)) {

					UnityEngine.EventSystems.EventSystem.current.UpdateModules();

					if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject) {
						// A release within one frame of the skill button press belongs to that
						// press and is ignored. Later taps on a skill button unselect that skill,
						// matched by the button's object name.
						if ((Time.frameCount - _clickFrame) > 1) {
							print(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name);
							switch (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name) {
								case "Bomb Button":
									break;
								case "Small bomb Button":
									smallBomb.Unselect();
									break;
								case "Attack Button":
									attack.Unselect();
									break;
								case "Armor Button":
									armor.Unselect();
									break;
								case "Hill Button":
									hill.Unselect();
									break;
							}
						}
					} else {
						// A tap not on UI casts every selected skill at the same ground point and
						// restarts its cooldown; afterwards all four skills are unselected.
						Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
						RaycastHit hit;
						// The ground ray reaches at most 55 units. On a miss no skill is cast and
						// the tap only cancels the selection.
						var onGround = Physics.Raycast(ray, out hit, 55, _groundLayerMask);

						if (onGround && smallBomb.IsSelect) {
							print("isSmallBombActivate");
							NetServices.Instance.SmallBomb(hit.point);
							smallBomb.Time = 0;
						}

						if (onGround && attack.IsSelect) {
							print("_isAttackActivate");
							NetServices.Instance.Attack(hit.point);
							attack.Time = 0;
						}

						if (onGround && armor.IsSelect) {
							print("_isArmorActivate");
							NetServices.Instance.Armor(hit.point);
							armor.Time = 0;
						}

						if (onGround && hill.IsSelect) {
							print("_isHillActivate");
							NetServices.Instance.Hill(hit.point);
							hill.Time = 0;
						}

						smallBomb.Unselect();
						attack.Unselect();
						armor.Unselect();
						hill.Unselect();
					}
				}
				return;
			}

			if (_openPanels.Count > 0)
				return;

			if (Input.GetKeyUp(KeyCode.Escape)) {
				SettingsBtn_Click();
			}

			// Unit picking: a press on layer 8 or 9 remembers the hit transform, and the release
			// decides what happens.
			if (Input.GetMouseButtonDown(0)) {
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				_pressPosition = Input.mousePosition;
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit)) {
					if (hit.transform.gameObject.layer == 8 || hit.transform.gameObject.layer == 9)
						_pressedUnit = hit.transform;
				}
			}
			// A release on the same object opens its info panel. A release elsewhere closes the
			// panel only if the pointer moved under one pixel (squared distance below 1), so a
			// drag leaves it open.
			if (Input.GetMouseButtonUp(0) && _pressedUnit != null) {
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit)) {
					if (_pressedUnit == hit.transform) {
						CharInfoPanel.Show(_pressedUnit.gameObject);
					} else if ((_pressPosition - Input.mousePosition).sqrMagnitude < 1) {
						CharInfoPanel.Hide();
					}
				}
				_pressedUnit = null;
			} else if (Input.GetMouseButtonUp(0) && _pressedUnit == null) {
				if ((_pressPosition - Input.mousePosition).sqrMagnitude < 1) {
					CharInfoPanel.Hide();
				}
			}
		}
	}
}
