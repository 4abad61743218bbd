/*
 * Targeting for an artillery unit on the hex grid. It keeps a set of enemy command ids, derived
 * from AllEnamyIds and its own command id and recomputed when that command changes. It uses this
 * set to filter the shared target list by diagonal distance, by rings of hexes reached through
 * neighbour offsets, or by a rotated box. Its aim is either a fortified enemy or a separate mirage
 * Target copied onto a randomly chosen live enemy unit, rechosen at most every 9 seconds unless
 * forced. Init sets Current and registers it, which SysReinit and the friend query rely on.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.HexPathfinding;

namespace Assets._Scripts.Game.GamePlayer
{
	[AddComponentMenu("PlayerObject/ArtilleryTarget")]
	class ArtilleryTarget : TargetSystem, IInitializable
	{
		public string[] PlayersLeyer;
		
		public override IDynamicTarget Current { get; protected set;}
		/// <summary>
		/// Holds both 0 and 1 until Init or SysReinit recomputes it from this unit's command.
		/// </summary>
		private byte[] _enamyIds = {0, 1};

		/// <summary>
		/// Static, so every instance shares this one 300-node buffer for the box query.
		/// </summary>
		private static PathNode[] _buffer = new PathNode[300]; 
		private const float Sqrt2 = 1.4142135f; // sqrt(2)
		[SerializeField]
		private Target _mirage;

		private float _nextTime;

		/// <summary>
		/// Accepts only a Target that is alive, belongs to an enemy command and is not a building.
		/// </summary>
		public override void CheckTarget (RaycastHit hit)
		{
			var target = hit.transform.GetComponent<Target>();
			if(target == null || target.Hp <= 0 || !_enamyIds.Contains(target.CommandId) || target.IsBuilding) return;
			Target = target.transform;
			TargetObject = target;
		}

		public override void CheckTarget (PathNode[] pathNodes)
		{}

		/// <summary>
		/// The OrderBy key function counts in-range targets into max as a side effect and gives
		/// out-of-range ones float.MaxValue so they sort last. OrderBy computes every key before
		/// yielding its first element, so max is complete by the first check. Example: radius 5 and
		/// enemies at distances 2, 7 and 4 give max 2 and keys 2, MaxValue, 4, so the distance-2
		/// and distance-4 targets are written and 2 is returned.
		/// </summary>
		public override int GetEnamyesInArea (Index center, float radius, Target[] targets)
		{
			var count = 0;
			var start = Grid.GetNode(center).Position;

			var max = 0;
			var nearTarget = TargetSystem.Targets.Where((target) => _enamyIds.Contains(target.CommandId))
				.OrderBy((target) =>
				{
					var pos = target.Hex.Position;
					var distance = DiagonalDistance(start.x, start.z, pos.x, pos.z);
					if(distance > radius) return float.MaxValue;
					max ++;
					return distance;
				});
			foreach (var target in nearTarget)
			{
				if(count == targets.Length || count == max) return count;
				targets[count++] = (Target)target;
			}
			return count;
		}

		public override int GetEnamyesInArea (Index center, float radius, Vector3[] offset, Target[] targets)
		{
			// The radius becomes a ring count in hex diameters; radius 5 with r = 1 gives 2
			// expansions. Each round expands the current frontier through the offsets, and the
			// nodes it adds become the next frontier.
			var path = (int)(radius / (Grid.HexSettings.r * 2));
			int count = 0;
			var nodes = new List<PathNode>{Grid.GetNode(center)};
			for (int i = 0; i < path; i++) 
			{
				var addded = new List<PathNode>();
				for (int j = 0; j < nodes.Count; j++)
				{
					count = AddTarget(nodes[j], offset, targets, count, addded);
				}
				nodes = addded;
			}
			return count;
		}

		/// <summary>
		/// For each offset it finds the neighbouring index and skips it when an already collected
		/// target stands there. An existing neighbour joins the next frontier even if it is locked
		/// or empty, but targets are taken only from open, non-empty nodes. It returns the new
		/// count as soon as the array is full.
		/// </summary>
		private int AddTarget(PathNode node, Vector3[] offset, Target[] targets, int count, List<PathNode> update)
		{
			if(targets.Length == count) return count;

			for (int i = 0; i < offset.Length; i++) 
			{
				var index = node.Index + node.PathNodesOffsets[offset[i]];
				bool isMathed = false;
				for (int j = 0; j < count; j++) 
				{
					if(targets[j].Hex.Index.Equals(index))
					{
						isMathed = true;
						break;
					}
				}
				if(isMathed) continue;
				var offsetNode = Grid.GetNode(index);
				if(offsetNode == null) continue;
				update.Add(offsetNode);
				if(offsetNode.IsLock || offsetNode.IsFoolEmpty) continue;
				var nodeTargets = offsetNode.GetTargets();
				while (nodeTargets.MoveNext()) 
				{
					var value = nodeTargets.Current;
					if(value.Value == null || !_enamyIds.Contains(value.Value.CommandId)) continue;
					targets[count++] = value.Value;
					if(count == targets.Length) 
			    		return count;
				}
			}
			return count;
		}

		/// <summary>
		/// Nodes are gathered within a ring count taken from the masked half extents; a length of 5
		/// with r = 1 gives 2 rings. Each node's offset from the centre is then tested against the
		/// box in the box's own x/z frame.
		/// </summary>
		public override int GetEnamyesInArea (Index center, Vector3 halfExtends, Quaternion rotation, Target[] targets)
		{
			var centerPos = Grid.GetNode(center).Position;
			// The box in its own frame: centred on the origin, twice the half extents in size.
			var area = new Rect(new Vector2(-halfExtends.x, -halfExtends.z), new Vector2 (halfExtends.x * 2, halfExtends.z * 2));
			var maskHalfExtends = halfExtends.Mask(1, 0, 1);
			var maxPath = maskHalfExtends.magnitude;
			var length  = Grid.GetNodesNonAlloc(center, (int)(maxPath / (Grid.HexSettings.r*2)), _buffer);

			var count = 0;
			// Inverse rotation brings node offsets from the centre into the box's own frame.
			rotation = Quaternion.Inverse(rotation);
			for (var i = 0; i < length; i++) 
			{
				if(_buffer[i] == null || _buffer[i].IsLock || _buffer[i].IsFoolEmpty) continue;
				var local = rotation * (_buffer[i].Position - centerPos);
				if(!area.Contains(new Vector2(local.x, local.z)))
					continue;
				var nodeTargets = _buffer[i].GetTargets();
				while (nodeTargets.MoveNext()) 
				{
					var value = nodeTargets.Current;
					if(!_enamyIds.Contains(value.Value.CommandId)) continue;
					targets[count++] = value.Value;
					if(count == targets.Length) 
						return count;
				}
			}
			return count;
		}

		/// <summary>
		/// Matches targets on the same command as Current, using the same deferred-ordering count
		/// as the enemy query.
		/// </summary>
		public override int GetFriendsInArea (Index center, float radius, Target[] targets)
		{
			int count = 0;
			var start = Grid.GetNode(center).Position;

			var max = 0;
			var nearTarget = TargetSystem.Targets.Where((target) => target.CommandId == Current.CommandId)
				.OrderBy((target) =>
				{
					var pos = target.Hex.Position;
					var distance = DiagonalDistance(start.x, start.z, pos.x, pos.z);
					if(distance > radius) return float.MaxValue;
					max ++;
					return distance;
				});
			foreach (var target in nearTarget)
			{
				if(count == targets.Length || count == max) return max;
				targets[count++] = (Target)target;
			}
			return max;
		}

		public override void AddAttacker (IDynamicTarget attacker, int order)
		{
		}

		/// <summary>
		/// Picks one fortified enemy with Some(); with none, Target is cleared and TargetNode is
		/// left as it was.
		/// </summary>
		private void SetSomeStaticTarget()
		{
			TargetObject = TargetSystem.Targets.Where((t)=>t.DefType == DefType.Fortired && _enamyIds.Contains(t.CommandId))
				.ToList().Some();

			if(TargetObject == null) 
			{
				Target = null;
				return;
			}
			
			Target = ((Component)TargetObject).transform;
			TargetNode = TargetObject.Hex;
		}

		public override void SetNextTarget ()
		{
			SetSomeStaticTarget();
		}

		/// <summary>
		/// The 9-second timer restarts even when no mirage is set. The first candidate is the
		/// default, and each candidate then replaces the choice with chance 0.2, so later
		/// candidates are favoured. With no candidates, the mirage goes to node (80, 80) on an
		/// enemy command. The mirage copies position, hex and command only once, so the aim stays
		/// fixed even if the chosen unit moves.
		/// </summary>
		public override void NeadNewTarget (bool force = false)
		{
			
			if(!force && _nextTime > Time.time) return;
			_nextTime = Time.time + 9;
			if(_mirage == null) return;
			var candidates = Targets.Where((t)=>_enamyIds.Contains(t.CommandId) && !t.IsBuilding && t.Hp > 0);
			ITarget chosen = null;
			foreach (var t in candidates) 
			{
				if(chosen == null) chosen = t; 
				if (Random.value < 0.2f)
				{
					chosen = t;
				}
			}
			if(chosen == null)
			{
				var p = Grid.GetNode(80,80);
				_mirage.transform.position = p.Position;
				_mirage.Hex = p;
				_mirage.CommandId = _enamyIds.Some();
				Target = _mirage.transform;
				TargetObject = _mirage;
				TargetNode = _mirage.Hex;
				return;
			}
			
			_mirage.transform.position = ((Target)chosen).transform.position;
			_mirage.Hex = chosen.Hex;
			_mirage.CommandId = chosen.CommandId;
			Target = _mirage.transform;
			TargetObject = _mirage;
			TargetNode = _mirage.Hex;
		}

		public override void Stop ()
		{
			StopAllCoroutines();
		}

		public void Init()
		{
			// Skills narrow what this unit may target through Matching (Banish), as on a melee unit.
			Matching = new SelectPredicate(this);
			var target = GetComponent<Target>();
			Current = (IDynamicTarget)target;
			Registration (Current);
			// PlayersLeyer is indexed by command id, so it needs an entry for every id used.
			target.CommandChange += (id) =>
			{	
				_enamyIds = AllEnamyIds.Distinct(new byte[]{id}).ToArray();
				gameObject.layer = LayerMask.NameToLayer(PlayersLeyer[id]);
			};

			SysReinit(NetServices.Instance.IsMainPlayer);
			if(_mirage != null)
			{
				// Unparenting keeps the mirage from following this unit's transform.
				_mirage.transform.parent = null;
				_mirage.BroadcastMessage("Init");
			}
		}

		public override void ResetComponent ()
		{
			SysReinit(NetServices.Instance.IsMainPlayer);
		}

		/// <summary>
		/// The controlling side picks a fortified target; the other side only stops coroutines.
		/// </summary>
		public override void SysReinit (bool isController)
		{
			_enamyIds = AllEnamyIds.Distinct(new byte[]{Current.CommandId}).ToArray();
			gameObject.layer = LayerMask.NameToLayer(PlayersLeyer[Current.CommandId]);	
			if(isController)
			{
				SetSomeStaticTarget();
			}
			else
			{
				StopAllCoroutines();
			}
		}

		/// <summary>
		/// Octile distance on the plane. For dx 3 and dy 1: extra is 1, orthogonal is 4, and the
		/// result is 1.414 + 2 = 3.414.
		/// </summary>
		public static float DiagonalDistance(float fromx, float fromy, float tox, float toy)
	       {
	           float xDistance = Mathf.Abs(fromx - tox);
	           float yDistance = Mathf.Abs(fromy - toy);
	           float extra = Mathf.Min(xDistance, yDistance);
	           float orthogonal = xDistance + yDistance;
	           return Sqrt2 * extra + (orthogonal - 2 * extra);
	       }
	}
}
