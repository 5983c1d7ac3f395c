/*
 * Registers itself with the track's GameState on Awake and, when a car body enters its trigger,
 * reports its checkpoint number to that car's controller.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

namespace ElectroRide.InGame
{
	[RequireComponent(typeof(Collider))]
	public class Checkpoint : MonoBehaviour
	{
		private GameState gameState;

		[SerializeField]
		private float offDuration = 2f;
		public int CheckpointNr;

		private bool isActive;

		[SerializeField]
		private Color visitEmissive;

		private CarController tempCar;

		void Awake()
		{
			gameState = GameObject.Find("TrackLogic").GetComponent<GameState>();
			gameState.RegisterCheckpoint();

			// The number is the checkpoint's position under its parent, so reordering the
			// checkpoints in the hierarchy renumbers them.
			CheckpointNr = this.transform.GetSiblingIndex();
		}

		void OnTriggerEnter(Collider col)
		{
			if(col.name == "caroseria")
			{
				tempCar = col.GetComponent<ICollider>().Car;

				tempCar.VisitCheckpoint(CheckpointNr);
				isActive = true;
			}
		}
			
		void OnTriggerExit(Collider col)
		{
			if(col.name == "caroseria")
			{
				if(isActive)
				{
					isActive = false;
				}
			}
		}
	}
}
