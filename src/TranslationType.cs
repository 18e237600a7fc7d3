/*
 * Serializable choice between Vector3 at zero and Vector4 at one.
 */
using UnityEngine;

[System.Serializable]
public enum TranslationType{
	Vector3,
	Vector4
}
