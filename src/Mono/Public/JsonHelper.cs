/*
 * Reads and writes a list as JSON by wrapping it in an object whose Items field holds it, so the
 * JSON must have the form {"Items":[...]}.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Client.Mono.Public
{
	/// <summary>
	/// JsonUtility不能直接读写列表，用一个包着列表的类来读写
	/// </summary>
	internal static class JsonHelper
	{
		[System.Serializable]
		private class Wrapper<T>
		{
			public List<T> Items;
		}

		public static List<T> FromJson<T>(string json)
		{
			return JsonUtility.FromJson<Wrapper<T>>(json).Items;
		}

		public static string ToJson<T>(List<T> list, bool prettyPrint)
		{
			return JsonUtility.ToJson(new Wrapper<T> { Items = list }, prettyPrint);
		}
	}
}
