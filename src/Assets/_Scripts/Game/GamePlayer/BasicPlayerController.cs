/*
 * Runs a unit's actions by priority each frame. Init gathers the sibling player components and
 * orderable actions and sorts the actions by Order. When a HexMoveAction exists, Update alternates
 * between a pre-move list and a full list with the move placed last. On the main player, Update
 * picks the first action that can invoke, stops later continuous actions and calls Action on the
 * chosen one. Elsewhere, Awake broadcasts Init and Update returns at once.
 */
using UnityEngine;
using System.Linq;
using System;

namespace Assets._Scripts.Game.GamePlayer
{
	/// <summary>
	/// Basic player controller.
	/// </summary>
	/// 
	[AddComponentMenu("PlayerObject/BasicPlayerController")]
	[RequireComponent(typeof(ObjectStats))]
	class BasicPlayerController : MonoBehaviour, Assets._Scripts.All.Abstract.Interfaces.IInitializable
	{
		private IOrderableAction[] _orderableActions;
		private IOrderableAction[] _preOrder;
		private IOrderableAction[] _actionOrder;
		private IPlayerComponent[] _playerComponents;
		private IOrderableAction _move;
		private IOrderableAction _activate;
		private bool _isInInvoking;
		private bool _isInited;

		public string ActionName;
		int _index;
		/// <summary>
		/// Set when the move completes; the next Update then switches to the full order.
		/// </summary>
		bool _isSvap;
		void Awake()
		{
			if(NetServices.Instance.IsMainPlayer) return;
			BroadcastMessage("Init");
		}
		public void Init()
		{
			// Init can arrive from Awake and from later broadcasts, so the flag makes it run once.
			if(_isInited) return;
			_isInited = true;

			var all = GetComponents<MonoBehaviour>();
			_playerComponents = all.Where((b)=>b is IPlayerComponent).Cast<IPlayerComponent>().ToArray();
			_orderableActions = all.Where((b)=>b is IOrderableAction)
				.Cast<IOrderableAction>()
				.OrderBy((o)=>o.Order)
				.ToArray();

			_move = _orderableActions.FirstOrDefault((action)=>action is Assets._Scripts.Game.GamePlayer.OrderableActions.HexMoveAction);
			if(_move != null)
			{
				// Example: Attack 1, Move 2 and Idle 3 give a pre-order of [Attack, Move] and a
				// full order of [Attack, Idle, Move]. Update starts on the pre-order.
				_preOrder = _orderableActions.Where((a)=>a.Order <= _move.Order).ToArray();
				var actions = _orderableActions.Where((a)=>a != _move).ToList();
				actions.Add(_move);
				_actionOrder = actions.ToArray();
				_orderableActions = _preOrder;

				_move.ComplateEvent += (a)=>_isSvap = true;
			}

			// Searched in the full order, since after the move split the current list holds only
			// the pre-move actions.
			var deathAction = (_actionOrder ?? _orderableActions).FirstOrDefault((action)=>action is DeathAction);
			
			if(deathAction != null)
			{
				deathAction.ComplateEvent += (_)=>Stop();
			}
		}

		void Update () 
		{
			if(!_isInited) return;
			if(!NetServices.Instance.IsMainPlayer) return;
			
			_isInInvoking = false;

			for(_index = 0; _index < _orderableActions.Length; _index++)
			{
				// After an action is chosen, every later continuous action in the list is stopped.
				if(_isInInvoking)
				{
					if(_orderableActions[_index].IsContinuous)
						_orderableActions[_index].Stop();
				}
				else if(_orderableActions[_index].IsCanInvoke)
				{
					ActionName = _orderableActions[_index].GetType().Name;
					_activate = _orderableActions[_index];
			        _isInInvoking = true;
				}
			}
			if(_isInInvoking)
			{
				_activate.Action();
			}

			if(_move == null) return;
			// While the full order is active and the move reports IsContinuous, the list falls
			// back to the pre-move actions.
			if(_orderableActions == _actionOrder && _move.IsContinuous)
			{
				_orderableActions = _preOrder;
				return;
			}
			if(!_isSvap) return;
			_isSvap = false;
			_orderableActions = _actionOrder;
		}

		public void ReinitPlayer()
		{
			if(!NetServices.Instance.IsMainPlayer) return;
			foreach(var b in _playerComponents){
				b.ResetComponent();
				((MonoBehaviour)b).enabled = true;
			}
			enabled = true;
		}

		/// <summary>
		/// Exceptions from each component are swallowed so that every component is attempted.
		/// Animator float, int and bool parameters return to their defaults, and speed returns to
		/// 1.
		/// </summary>
		public void StopGame()
		{
			enabled = false;
			foreach(var b in _playerComponents){
				try 
				{
					b.Stop ();
					((MonoBehaviour)b).enabled = false;
				}
				catch {}
			}
			var anim = GetComponent<Animator>();
			if(anim)
			{
				foreach (var p in anim.parameters) 
				{
					switch (p.type) 
					{
					case AnimatorControllerParameterType.Float:
						anim.SetFloat(p.name, p.defaultFloat);
						break;
					case AnimatorControllerParameterType.Int:
						anim.SetInteger(p.name, p.defaultInt);
						break;
					case AnimatorControllerParameterType.Bool:
						anim.SetBool(p.name, p.defaultBool);
						break;
					}
				}
				anim.speed = 1f;
			}
		}

		/// <summary>
		/// Always disables this controller, but only the main player stops the components and hands
		/// the object back to NetServices.
		/// </summary>
		public void Stop()
		{
			enabled = false;
			if(!NetServices.Instance.IsMainPlayer) return;
			foreach (var b in _playerComponents) 
			{
				b.Stop ();
				((MonoBehaviour)b).enabled = false;
			}
			NetServices.Instance.ReturnObject(gameObject);
		}
	}
}
