/*
 * One unit a player owns: its key, talisman color, level, unlock flag and definition.
 */
using System;
using UnityEngine;

namespace Assets._Scripts.Data
{

	[Serializable]
	public class Unit
	{
		public string key;
		public UserData.ColorType talismanType;
		public int level;
		public bool isUnlock;
		public UnitData UnitData { get; set; }
	}
}
