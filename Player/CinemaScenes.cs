using UnityEngine;

public static class CinemaScenes
{
	public static void Register()
	{
	}
}
