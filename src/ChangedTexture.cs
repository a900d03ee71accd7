/*
 * On Start, swaps this object's texture or material. A keyboard variant wins when the platform has
 * a keyboard. Otherwise it picks the first localized texture, then the first localized material,
 * whose name ends in an underscore plus the current Trl language, compared without regard to case.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ChangedTexture : MonoBehaviour {

	public Texture[] localizedTextures;
	public Material[] localizedMaterials;
	public Texture keyboardAvailableTexture;
	public Material keyboardAvailableMaterial;

	void Start () {
		int i;
		int j;
		string lang = null;
		
		// The keyboard texture takes priority over the keyboard material.
		if (keyboardAvailableTexture && Platform.keyboardAvailable) {
			renderer.material.mainTexture = keyboardAvailableTexture;
		} else if (keyboardAvailableMaterial && Platform.keyboardAvailable) {
			renderer.material = keyboardAvailableMaterial;
		} else {
			if (localizedTextures != null && localizedTextures.Length > 0) {
				for (i = 0; i < localizedTextures.Length; i++) {
					// The suffix after the last underscore is the language; "Sign_EN" gives "EN",
					// which matches "en". Names without an underscore are skipped.
					j = localizedTextures[i].name.LastIndexOf("_"[0]);
					if (j < 0) {
						continue;
					}
					lang = localizedTextures[i].name.Substring((j + 1));
					if (String.Equals(lang, Trl.GetLanguage(), StringComparison.OrdinalIgnoreCase)) {
						renderer.material.mainTexture = localizedTextures[i];
						// A texture match returns at once, so the material list is not searched.
						return;
					}
				}
			}
			if (localizedMaterials != null && localizedMaterials.Length > 0) {
				for (i = 0; i < localizedMaterials.Length; i++) {
					j = localizedMaterials[i].name.LastIndexOf("_"[0]);
					if (j < 0) {
						continue;
					}
					lang = localizedMaterials[i].name.Substring((j + 1));
					if (String.Equals(lang, Trl.GetLanguage(), StringComparison.OrdinalIgnoreCase)) {
						renderer.material = localizedMaterials[i];
						break;
					}
				}
			}
		}
		return;
	}
}
