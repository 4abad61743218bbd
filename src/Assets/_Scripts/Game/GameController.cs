/*
 * Prepares a default battle when no settings came in from another scene, then initialises the
 * scene. When CrossSettings.BattleSettings is null, both sides get every unit from every
 * configured database, unlocked at level 1 with a white talisman; the player is Naga and the
 * opponent is Nature. Win and Loose both load the main menu.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using Assets._Scripts.All;
using Assets._Scripts.Data;
using Assets._Scripts.Game.GamePlayer;

namespace Assets._Scripts.Game
{
	class GameController: Assets._Scripts.All.Abstract.GameController
	{
		public UnitsDatabase[] UnitsDatabases;

		protected override void GameStart()
		{
			if(CrossSettings.BattleSettings == null)
			{
				// SelectMany is lazy, so each Select below enumerates the databases again and
				// builds its own Unit objects. ToDictionary throws if two entries share a key.
				var allUnits = UnitsDatabases.SelectMany((d)=>d.UnitsData);

				CrossSettings.BattleSettings = new GameSettings
				{
					Player = new PlayerDescriptor
					{
						IsMain = true,
						Race = UserData.RaceType.Naga,
						Units = allUnits
							.Select((data)=>new Unit
										{
											key = data.key,
											isUnlock = true,
											UnitData = data,
											level = 1,
											talismanType = UserData.ColorType.White,
										})
							.ToDictionary((unit)=>unit.key)
					},
					Opponent = new PlayerDescriptor
					{
						IsMain = false,
						Race = UserData.RaceType.Nature,
						Units = allUnits
							.Select((data)=>new Unit
										{
											key = data.key,
											isUnlock = true,
											UnitData = data,
											level = 1,
											talismanType = UserData.ColorType.White,
										})
							.ToDictionary((unit)=>unit.key)
					}
				};
			}

			// Init reaches this object's hierarchy first, then the UI object's hierarchy.
			BroadcastMessage("Init");
			GameUIControllerObject.BroadcastMessage("Init");
		}

		protected override void ButtonInitor () {	}
		protected override void SelectebleInit () {	}
		protected override void GameInitor () {	}
		protected override void PlaginInitor () {	}


		protected override void GameCompleat ()
		{
			
		}

		public void Win()
		{
			SceneManager.LoadScene("MainMenu");
		}

		public void Loose()
		{
			SceneManager.LoadScene("MainMenu");
		}
	}
}
