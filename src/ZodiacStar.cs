/*
 * Parses one star's catalog coordinates and spectral class into a 2D position and a display hue.
 * Both coordinates come out in minutes: right ascension in minutes of time and declination in
 * arcminutes.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class ZodiacStar {
	public string	name;
	public Vector2	pos;
	public Hue		hue;

	public ZodiacStar(bool offset, string rightAscension, string declination, string spectralClass, string starName = null) {
		// Each token ends in a unit mark, which is dropped before parsing. For example, "5h 30m
		// 30s" gives 5 * 60 + 30 + 30 / 60 = 330.5.
		string[] hms		= rightAscension.Split(new char[] { ' ' });
		RemoveLastCharacters(hms);
		float x				= HmsToFloat(hms, offset);
		string[] degminsec	= declination.Split(new char[] { ' ' });
		RemoveLastCharacters(degminsec);
		int multiplier		= 1;
		// The sign is taken off before parsing so it applies to the whole value, including a zero
		// degree part. Both the ASCII hyphen and the Unicode minus count.
		if(degminsec[0][0] == '-' || degminsec[0][0] == '−') {
			multiplier		= -1;
			degminsec[0]	= degminsec[0].Substring(1);
		}
		float y				= HmsToFloat(degminsec);
		y					*= multiplier;

		pos					= new Vector2(x, y);
		// Only the first letter of the class is used, and any letter other than O, B, A, F, G or K
		// maps to red.
		switch(spectralClass[0]) {
		case 'O':
		case 'B':
			hue				= Hue.Blue;
			break;
		case 'A':
		case 'F':
			hue				= Hue.White;
			break;
		case 'G':
			hue				= Hue.Yellow;
			break;
		case 'K':
			hue				= Hue.Orange;
			break;
		default:
			hue				= Hue.Red;
			break;
		}

		name				= starName;
	}

	private void RemoveLastCharacters(string[] s) {
		for(int i = 0; i < s.Length; ++i) {
			s[i]			= RemoveLastCharacter(s[i]);
		}
	}
	private string RemoveLastCharacter(string s) {
		return s.Substring(0, s.Length - 1);
	}
	private float HmsToFloat(string[] hms, bool offset = false) {
		float hours		= float.Parse(hms[0], CultureInfo.InvariantCulture);
		// With offset, hours below 23 get 24 added, so 1h becomes 25h and lands beyond 23h.
		hours			= (offset && hours < 23) ? (hours + 24) : hours;
		float min		= float.Parse(hms[1], CultureInfo.InvariantCulture);
		float sec		= float.Parse(hms[2], CultureInfo.InvariantCulture);
		return hours * 60 + min + sec / 60f;
	}
}
