/*
 * Holds one running sale and its time window; it counts as active only between startTime and
 * expirationTime.
 */
using System;

public class ActiveSpecialOffer {
	public SpecialOfferDef def;
	public DateTime startTime;
	public DateTime expirationTime;

	private bool expirationPassed = false;
	public bool IsExpired() {
		if (expirationPassed) return true;
		DateTime now = DateTime.Now;
		// Latches once the end passes, so later calls skip the clock.
		expirationPassed = now >= expirationTime;
		return expirationPassed || now < startTime;
	}

	public bool IsActive() {
		return !IsExpired();
	}

	public TimeSpan GetRemainingTime() {
		return expirationTime - DateTime.Now;
	}

}
