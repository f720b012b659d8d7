/*
 * Describes a sale by two callbacks: one decides from the current time whether the sale may start,
 * and one maps its start time to an end time. CanStartNow and CalcExpirationTime just invoke them.
 */
using System;
using UnityEngine;

public class SpecialOfferDef {
	public delegate bool SpecialOfferCriteriaDelegate(DateTime now);

	/// <summary>
	/// Fixed-date sales may ignore the start time argument.
	/// </summary>
	public delegate DateTime SpecialOfferExpirationDelegate(DateTime startTime);

	public string id;
	public string displayName;
	public SpecialOfferCriteriaDelegate criteriaDelegate;
	public SpecialOfferExpirationDelegate expirationDelegate;

	public SpecialOfferDef(string id, string displayName, SpecialOfferCriteriaDelegate criteriaDelegate, SpecialOfferExpirationDelegate expirationDelegate) {
		this.id = id;
		this.displayName = displayName;
		this.criteriaDelegate = criteriaDelegate;
		this.expirationDelegate = expirationDelegate;
	}

	public bool CanStartNow(DateTime now) {
		return criteriaDelegate(now);
	}

	public DateTime CalcExpirationTime(DateTime startTime) {
		return expirationDelegate(startTime);
	}
}
