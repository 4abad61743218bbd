/*
 * Empty MonoBehaviour; it declares no fields, methods or behaviour.
 */
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer
{
	class BasicPlayerMove : MonoBehaviour 
	{
		
	}
}
