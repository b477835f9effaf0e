/*
 * Keeps the custom sticker as raw RGB bytes in stickerH.bin under persistentDataPath: saving
 * writes each pixel's r, g and b in GetPixels32 order and drops alpha, and loading rebuilds a
 * 512x512 RGB24 texture with alpha 255.
 */
using UnityEngine;
using System.IO;
using System;

// The custom sticker picture (512x512 RGB) kept in a file: raw pixels, 3 bytes a pixel, bottom row first
public static class StmScript {

	const int SIZE = 512;

	static string StickerPath() {
		return Application.persistentDataPath + Path.DirectorySeparatorChar + "stickerH.bin";
	}

	public static void SaveCustomTexture(Texture2D t) {
		try {
			Color32[] pixel = t.GetPixels32();
			byte[] data = new byte[SIZE * SIZE * 3];
			int index = 0;
			for (int i = 0; i < pixel.Length; i++) {
				data[index++] = pixel[i].r;
				data[index++] = pixel[i].g;
				data[index++] = pixel[i].b;
			}
			File.WriteAllBytes(StickerPath(), data);
		} catch (Exception e) { Debug.Log (e.ToString ()); }
	}

	public static Texture2D LoadCustomTexture() {
		try {
			string loadPath = StickerPath();
			// A missing file gives null, as does any exception, such as a file shorter than 786432
			// bytes (512x512x3); the exception is only logged.
			if (!File.Exists(loadPath)) return null;
			byte[] data = File.ReadAllBytes(loadPath);
			Color32[] pixel = new Color32[SIZE * SIZE];
			int index = 0;
			for (int i = 0; i < pixel.Length; i++) {
				pixel[i] = new Color32(data[index], data[index + 1], data[index + 2], 255);
				index += 3;
			}
			Texture2D t = new Texture2D(SIZE, SIZE, TextureFormat.RGB24, false);
			t.SetPixels32(pixel);
			t.Apply();
			return t;
		} catch (Exception e) { Debug.Log (e.ToString ()); }
		return null;
	}
}
