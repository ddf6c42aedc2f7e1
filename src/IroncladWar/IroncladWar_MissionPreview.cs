/*
 * Unity component that exposes three assignable transforms and hides its own game object at
 * startup.
 */
using UnityEngine;

namespace IroncladWar
{
    public class IroncladWar_MissionPreview : MonoBehaviour
    {
		public Transform CreateContainer;
		public Transform SpawnContainer;
        public Transform BackgroundPivot;
		
        void Start()
        {
			// Deactivating in Start leaves the object hidden until other code reactivates it.
			gameObject.SetActive(false);
        }
    }
}
