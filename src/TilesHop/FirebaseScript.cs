/*
 * On Start, asks Firebase to check and fix its dependencies. It sets the static Available flag
 * once they report available and logs an error otherwise, so Available reads false until that
 * continuation runs.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace TilesHop
{ 
	public class FirebaseScript : MonoBehaviour
	{
		void Start()
		{
			Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
			{
				var dependencyStatus = task.Result;
				if (dependencyStatus == Firebase.DependencyStatus.Available)
				{
					Available = true;
				}
				else
				{
					Debug.LogError(System.String.Format(
					  "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
				}
			});
		}

		public static bool Available = false;

		private static Action<Task<Firebase.DependencyStatus>> fc;

	}
}
