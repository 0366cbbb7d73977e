/*
 * Keeps this object at its starting offset from FollowObject, moving it only along
 * FollowDirection. Start records the offset, so the other axes keep their starting values.
 */
using UnityEngine;

namespace TilesHop
{
	public class FollowScript : MonoBehaviour
	{
		public Vector3 FollowDirection = new Vector3(0, 0, 1);

		public Transform FollowObject;

		private Vector3 dif;

		private void Start()
		{
			dif = transform.position - Vector3.Project(FollowObject.position, FollowDirection);
		}

		void Update()
		{
			transform.position = Vector3.Project(FollowObject.position, FollowDirection) + dif;
		}

	}
}
