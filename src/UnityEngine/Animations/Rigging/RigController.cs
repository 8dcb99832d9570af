/*
 * Blends Animation Rigging rig weights toward per-limb target weights every frame and pins the IK
 * target transforms to stored positions. Lock methods set a target weight to 1 and, when ground is
 * found below the matching Feet transform, store that transform's position. Free methods set the
 * weight to 0, and Update re-locks a freed entry once ground appears beneath it.
 */
using UnityEngine;


namespace UnityEngine.Animations.Rigging
{
	public class RigController : MonoBehaviour
	{
		[SerializeField]
		private Rig[] Rigs;

		[SerializeField]
		private Transform[] IKTargets;

		[SerializeField]
		private Transform[] Feet;

		[SerializeField]
		private LayerMask mask;

		[SerializeField] 
		private float LerpSpeed = 1f;
		
		private float[] targetWeights = new float[5];

		private Vector3[] TargetPos = new Vector3[5];

		[SerializeField]
		private float footRadius = 0.5f;


		/// <summary>
		/// Rigs start at weight 0 with target 1, so they fade in, while IK targets keep their
		/// starting positions.
		/// </summary>
		void Start()
		{
			for (int i = 0; i < Rigs.Length; i++)
			{
				Rigs[i].weight = 0;
				TargetPos[i] = IKTargets[i].position;
				targetWeights[i] = 1.0f;
			}
		}

		void Update()
		{
			for (int i = 0; i < Rigs.Length - 1; i++)
			{
				if (targetWeights[i] == 0 && FindFootIKTargt(i))
				{
					SetLocked(i);
				}
			}

			for (int i = 0; i < Rigs.Length; i++)
			{
				// Exponential easing closes LerpSpeed times deltaTime of the gap each frame: at
				// speed 1 and 0.02 s, weight 0 with target 1 becomes 0.02.
				Rigs[i].weight += (targetWeights[i] - Rigs[i].weight) *LerpSpeed*Time.deltaTime;
				// Rewritten every frame, so the target stays at its stored position whatever else
				// moves it.
				IKTargets[i].position = TargetPos[i];
			}
		}

		public void SetLocked(int idx)
		{
			targetWeights[idx] = 1.0f;
			TargetPos[idx] = Feet[idx].position;
		}

		public void SetFree(int idx)
		{
			targetWeights[idx] = 0f;
		}

		private bool FindFootIKTargt(int idx)
		{
			if (idx >= Feet.Length)
			{
				return false;
			}
			Ray footRay = new Ray(Feet[idx].position, Vector3.down);
			// A hit within 2 units below counts as ground; the hit details are not used.
			if (Physics.SphereCast(footRay.origin, footRadius, footRay.direction, out RaycastHit hit, 2f))
			{
				return true;
			}
			return false;
		}

		public void SetIKTarget(int idx, Vector3 position)
		{
			TargetPos[idx] = position;
		}

		public void LockLeftFoot()
		{
			targetWeights[0] = 1f;
			if (FindFootIKTargt(0)) TargetPos[0] = Feet[0].position;
		}

		public void LockRightFoot()
		{
			if (FindFootIKTargt(1)) TargetPos[1] = Feet[1].position;
			targetWeights[1] = 1f;
		}

		public void LockLeftArm()
		{
			if (FindFootIKTargt(2)) TargetPos[2] = Feet[2].position;
			targetWeights[2] = 1f;
		}

		public void LockRightArm()
		{
			if (FindFootIKTargt(3)) TargetPos[3] = Feet[3].position;
			targetWeights[3] = 1f;
		}

		public void LockHead()
		{
			targetWeights[4] = 1f;
		}

		public void FreeLeftFoot()
		{
			targetWeights[0] = 0f;
		}

		public void FreeRightFoot()
		{
			targetWeights[1] = 0f;
		}

		public void FreeLeftArm()
		{
			targetWeights[2] = 0f;
		}

		public void FreeRightArm()
		{
			targetWeights[3] = 0f;
		}

		public void FreeHead()
		{
			targetWeights[4] = 0f;
		}
	}

}
