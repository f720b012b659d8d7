/*
 * Sky state, CLOUDY 0 or CLEAR 1, declared on a single line.
 */
using UnityEngine;

public enum WeatherClouds {CLOUDY,CLEAR}
