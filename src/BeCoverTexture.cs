/*
 * Holds an inspector-assigned texture array and drops that reference when destroyed.
 */
using UnityEngine;

public class BeCoverTexture : MonoBehaviour {
    public Texture2D[] textures;
    void OnDestroy() {
        textures = null;
    }
}
