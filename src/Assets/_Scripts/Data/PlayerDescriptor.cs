/*
 * Describes one side of a match: whether it is the main player, its race and its units by key. It
 * also maps the race to castle and tower name strings, where Naga and Nature have their own names
 * and every other race gets the human ones.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Assets._Scripts.Data
{
	public class PlayerDescriptor
	{
		public bool IsMain { get; set; }
		public UserData.RaceType Race { get; set; }
		public Dictionary<string, Unit> Units { get; set; }

		public string GetNameCastle()
		{
			if (Race == UserData.RaceType.Naga)
				return "Castle_AMPHIBIAN";
		
			else if (Race == UserData.RaceType.Nature)
				return "Castle_NATURALS";
				
			return "Castle_HUMAN";
		}


		public string GetNameTower()
		{
			if (Race == UserData.RaceType.Naga)
				return "Amphibian_Tower";
			else if (Race == UserData.RaceType.Nature)
				return "Nature_Tower";
			return "Watch Tower_Base";
		}
	}
}
