using UnityEngine;

public static class GameScenes
{
	public static void Register()
	{
	}
}
