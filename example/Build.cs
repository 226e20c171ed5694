// The host's part: small helpers that build objects the way a scene file would.
using System;
using UnityEngine;

public static class Build
{
	// A plain object under a parent, with components added.
	public static GameObject obj(string name, GameObject parent, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		if(parent != null) go.transform.SetParent(parent.transform, false);
		return go;
	}

	public static GameObject obj(string name, GameObject parent, Vector3 position, params Type[] components)
	{
		GameObject go = obj(name, parent, components);
		go.transform.position = position;
		return go;
	}

	// A GUI object (its transform is a RectTransform), hidden when active is false.
	public static GameObject ui(string name, GameObject parent, bool active, params Type[] components)
	{
		Type[] with_rect = new Type[components.Length + 1];
		with_rect[0] = typeof(RectTransform);
		components.CopyTo(with_rect, 1);
		GameObject go = obj(name, parent, with_rect);
		go.SetActive(active);
		return go;
	}

	// A trigger volume of the given size.
	public static BoxCollider trigger(GameObject go, Vector3 size)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = true;
		return box;
	}

	public static AudioClip clip(string name)
	{
		return Resources.Load<AudioClip>("audio/" + name);
	}
}
