/*
 * Provides debug helpers built on reflection, plus an array filler. GetMembers collects a type's
 * own public and non-public, instance and static members and logs how many there are. It passes
 * them to GetFiles, which logs the name of each field among them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Common {

	/// <summary>
	/// 指定した配列内のメンバー表示
	/// </summary>
	public static System.Reflection.MemberInfo[] GetMembers(object target, System.Type type) {
		// Get the declared members of a type.
		System.Reflection.MemberInfo[] info = type.GetMembers(System.Reflection.BindingFlags.DeclaredOnly | 
		                                                          System.Reflection.BindingFlags.Public | 
		                                                          System.Reflection.BindingFlags.NonPublic | 
		                                                          System.Reflection.BindingFlags.Instance | 
		                                                          System.Reflection.BindingFlags.Static);
		Debug.Log("Members length : " + info.Length);
		
		// Show files.
		GetFiles(type, info);
		
		return info;
	}

	// File Method.
	public static void GetFiles(System.Type type, System.Reflection.MemberInfo[] info) {
		// Names List.
		List<string> names = new List<string>();
		// File check.
		foreach (var m in info) {
			// Properties, methods and other member kinds are skipped, so only fields are logged.
			if (m.MemberType != System.Reflection.MemberTypes.Field) { 
				continue;
			}
			// Add List.
			names.Add(m.Name);
		}
		// Debug.
		foreach (var n in names) {
			Debug.Log("Name : " + n);
		}
	}

	public static T[] CreateArray<T>(int size, T initValue) where T : struct {
		// Builds an array of length size with every element set to initValue. For example,
		// CreateArray(3, 7) gives {7, 7, 7}, and size 0 gives an empty array.
		return (from v in new T[size] select initValue).ToArray<T>();
	}
	
}
