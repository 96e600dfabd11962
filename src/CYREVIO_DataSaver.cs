using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

/// <summary>
/// Saves the serialized values of the other components on its object (the game profile, the game
/// options) to a JSON file of its own under Application.persistentDataPath, and loads them back.
/// As in Unity's serialization, the public and [SerializeField] fields are kept, arrays and
/// [System.Serializable] classes included; private unmarked fields and object references are not.
/// </summary>
[AddComponentMenu("Scripts/Global/CYREVIO_DataSaver")]
public class CYREVIO_DataSaver : MonoBehaviour
{
	/// <summary>
	/// The file is named after the other components' types, e.g. "RALSAVO_GameProfile.save", so a
	/// fresh copy of the profile (CYREVIO_MenuManager.RecreateGameProfile) saves over the same file.
	/// </summary>
	private string FilePath
	{
		get
		{
			string name = string.Empty;
			foreach (MonoBehaviour component in GetComponents<MonoBehaviour>())
			{
				if (component != this)
					name += (name.Length > 0 ? "+" : string.Empty) + component.GetType().Name;
			}
			return Path.Combine(Application.persistentDataPath, name + ".save");
		}
	}

	/// <summary>
	/// Writes one JSON object per component, keyed by its type name, holding its fields by name.
	/// </summary>
	public void Save()
	{
		JsonObject root = new JsonObject();
		foreach (MonoBehaviour component in GetComponents<MonoBehaviour>())
		{
			if (component != this)
				root[component.GetType().Name] = Write(component, component.GetType());
		}

		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(FilePath, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
	}

	/// <summary>
	/// Reads the saved values back into the components; false when nothing was saved yet. Fields
	/// missing from the file keep their current values.
	/// </summary>
	public bool Load()
	{
		string path = FilePath;
		if (!File.Exists(path))
			return false;

		JsonObject root = JsonNode.Parse(File.ReadAllText(path)).AsObject();
		foreach (MonoBehaviour component in GetComponents<MonoBehaviour>())
		{
			JsonNode node;
			if (component != this && root.TryGetPropertyValue(component.GetType().Name, out node) && node != null)
				ReadFields(component, node.AsObject());
		}
		return true;
	}

	/// <summary>
	/// The fields Unity would serialize, base classes' included, up to MonoBehaviour.
	/// </summary>
	private static IEnumerable<FieldInfo> SerializedFields(Type type_)
	{
		for (Type type = type_; type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				if ((field.IsPublic || field.IsDefined(typeof(SerializeField), false))
					&& !field.IsInitOnly && !field.IsDefined(typeof(NonSerializedAttribute), false) && IsValue(field.FieldType))
					yield return field;
			}
		}
	}

	/// <summary>
	/// Plain values: numbers, booleans, enums, strings, Unity's structs (Color, Vector3...),
	/// [System.Serializable] classes, and arrays of these. Object references are not values.
	/// </summary>
	private static bool IsValue(Type type_)
	{
		if (type_.IsArray)
			return type_.GetArrayRank() == 1 && IsValue(type_.GetElementType());
		if (type_.IsPrimitive || type_.IsEnum || type_ == typeof(string))
			return true;
		if (typeof(UnityEngine.Object).IsAssignableFrom(type_) || typeof(Delegate).IsAssignableFrom(type_))
			return false;
		return (type_.IsValueType && type_.Namespace == "UnityEngine")
			|| (type_.IsDefined(typeof(SerializableAttribute), false) && !type_.IsGenericType && type_.Assembly != typeof(object).Assembly);
	}

	private static JsonNode Write(object value_, Type type_)
	{
		if (value_ == null)
			return null;

		if (type_.IsArray)
		{
			JsonArray items = new JsonArray();
			foreach (object item in (Array)value_)
				items.Add(Write(item, type_.GetElementType()));
			return items;
		}

		if (type_.IsPrimitive || type_.IsEnum || type_ == typeof(string))
			return JsonSerializer.SerializeToNode(value_, type_);

		JsonObject fields = new JsonObject();
		foreach (FieldInfo field in SerializedFields(type_))
			fields[field.Name] = Write(field.GetValue(value_), field.FieldType);
		return fields;
	}

	private static void ReadFields(object target_, JsonObject fields_)
	{
		foreach (FieldInfo field in SerializedFields(target_.GetType()))
		{
			JsonNode node;
			if (fields_.TryGetPropertyValue(field.Name, out node))
				field.SetValue(target_, Read(node, field.FieldType, field.GetValue(target_)));
		}
	}

	/// <summary>
	/// Arrays take the saved length, as in Unity; a [System.Serializable] class is never null, so a
	/// missing one is made anew.
	/// </summary>
	private static object Read(JsonNode node_, Type type_, object current_)
	{
		if (type_.IsArray)
		{
			if (node_ == null)
				return null;

			JsonArray items = node_.AsArray();
			Type itemType = type_.GetElementType();
			Array old = current_ as Array;
			Array array = Array.CreateInstance(itemType, items.Count);
			for (int i = 0; i < items.Count; i++)
				array.SetValue(Read(items[i], itemType, (old != null && i < old.Length) ? old.GetValue(i) : null), i);
			return array;
		}

		if (type_.IsPrimitive || type_.IsEnum || type_ == typeof(string))
			return node_ == null ? null : JsonSerializer.Deserialize(node_, type_);

		object target = current_ ?? Activator.CreateInstance(type_);
		if (node_ != null)
			ReadFields(target, node_.AsObject());
		return target;
	}
}
