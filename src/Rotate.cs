/*
 * Spins the object about its z axis at speed degrees per second, with the direction set by
 * rotateLeft.
 */
using UnityEngine;


	public class Rotate : MonoBehaviour
	{
		public	bool rotateLeft = true;
		public int speed = 50;
		private void Start() {

		}
		private void Update() {
			if(rotateLeft)
			{
				transform.Rotate(0f, 0f, speed * Time.deltaTime);
			}
			else
			{
				transform.Rotate(0f, 0f, -speed * Time.deltaTime);
			}
		}
	}
