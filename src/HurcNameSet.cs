/*
 * Holds 25 storm names in a public static array shared by all callers.
 */
using UnityEngine;

public class HurcNameSet
{
	public static string[] NAMES = new string[]{
		"Maria", "Irma", "Matthew", "Felix", "Dean", "Wilma", "Rita", "Katrina", "Emily", "Ivan", "Isabel", "Mitch",
		"Andrew", "Hugo", "Gilbert", "Allen", "David", "Anita", "Edith", "Camille", "Beulah", "Hattie", "Carla", "Janet", "Carol"
	};
}
