/*
 * Keeps one indicator per active powerup in a centred row. Activating a powerup that already has
 * an indicator replaces it in the same slot, and every change re-runs DoLayout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

	public class PowerupIndicators : TASingleton<PowerupIndicators> {
		public GameObject indicatorPrefab;
		public float hgap;
	
		private IList<PUIndicator> activeIndicators = new List<PUIndicator>();
	
		public void Reset() {
			activeIndicators.Clear();
		}
	
		/// <summary>
		/// Centres the row on this object. Example: sizes 40 and 40 with hgap 10 give width 90, so
		/// the centres are at -25 and 25.
		/// </summary>
		private void DoLayout() {
			int amount = activeIndicators.Count;
		
			float width = 0;
			foreach (PUIndicator indicator in activeIndicators) {
				width += indicator.size;
			}
			width += hgap * (amount - 1);
		
			float posX = -width / 2;
			foreach (PUIndicator indicator in activeIndicators) {
				indicator.transform.localPosition = Vector3.zero + Vector3.right * (posX + indicator.size / 2);
				posX += indicator.size + hgap;
			}
		}
	
		public void PowerupActivated(PUObject puObject, float duration) {
			int index = FindIndex(puObject);
			if (index >= 0) {
				KillIndicator(index);
			}
			GameObject newIndicator = Utility.NewInstance(indicatorPrefab, transform.position, gameObject, null);
			PUIndicator ind = newIndicator.GetComponent<PUIndicator>();
		
			ind.SetPowerup(puObject);
			if (index >= 0) {
				// Inserting at the old index keeps a re-activated powerup in its place.
				activeIndicators.Insert(index, ind);
			} else {
				activeIndicators.Add(ind);
			}
			
			// Starts the end-of-powerup alert 5 s before it ends. A duration of 5 s or less alerts
			// immediately.
			float waitTime = Mathf.Max(duration - 5f, 0);
			StartCoroutine(AlertBeforePowerupEnd(ind, waitTime));
			
			DoLayout();
		}
		
		private IEnumerator AlertBeforePowerupEnd( PUIndicator indicator, float delay ) {
		yield return new WaitForSeconds ( delay );
		// The indicator may have been destroyed during the wait. A destroyed Unity object compares
		// equal to null.
		if ( indicator != null ) {
				UITweener tweener = indicator.GetComponent < UITweener > ();
				tweener.Reset ();
				tweener.Play ( true );
			}
		}
	
		private void KillIndicator(int index) {
			Destroy(activeIndicators.Get(index).gameObject);
			activeIndicators.RemoveAt(index);
		}
	
		public void PowerupDeactivated(PUObject puObject) {
			int index = FindIndex(puObject);
			if (index >= 0) {
				KillIndicator(index);
			}
			DoLayout();
		}
	
		private int FindIndex(PUObject puObject) {
			int index = 0;
			foreach (PUIndicator indicator in activeIndicators) {
				if (indicator.GetPowerup() == puObject) {
					return index;
				}
				index++;
			}
			return -1;
		}
	}
