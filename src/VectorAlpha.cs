/*
 * On Awake, replaces the vertex colors of this object's SkinnedMeshRenderer shared mesh. Every
 * vertex gets alpha 0, except for fixed alpha steps set on vertices 0 to 27. The component then
 * disables itself. Because the shared mesh is changed, every renderer using that mesh sees the new
 * colors.
 */
using UnityEngine;

public class VectorAlpha : MonoBehaviour
{
    void Awake()
    {
        SkinnedMeshRenderer pSkinMesh = this.GetComponent<SkinnedMeshRenderer>();

        // The new array's colors start with red, green and blue at 0, and only alpha is written
        // below.
        Color[] meshColors = new Color[pSkinMesh.sharedMesh.vertexCount];

        for (int i = 0; i < meshColors.Length; i++)
        {
            meshColors[i].a = 0f;
        }

        // The indices written here go up to 27, so the mesh needs at least 28 vertices or this
        // throws IndexOutOfRangeException.
        meshColors[9].a = 0f;
        meshColors[11].a = 0f;

        meshColors[10].a = .3f;
        meshColors[12].a = .3f;
        meshColors[13].a = .4f;
        meshColors[14].a = .4f;
        meshColors[15].a = .5f;
        meshColors[16].a = .5f;
        meshColors[17].a = .6f;
        meshColors[18].a = .6f;

        meshColors[2].a = 0f;

        meshColors[0].a = .3f;
        meshColors[1].a = .3f;
        meshColors[3].a = .4f;
        meshColors[4].a = .4f;
        meshColors[5].a = .5f;
        meshColors[6].a = .5f;
        meshColors[7].a = .6f;
        meshColors[8].a = .6f;

        meshColors[21].a = 0f;

        meshColors[19].a = .3f;
        meshColors[20].a = .3f;
        meshColors[22].a = .4f;
        meshColors[23].a = .4f;
        meshColors[24].a = .5f;
        meshColors[25].a = .5f;
        meshColors[26].a = .6f;
        meshColors[27].a = .6f;

        pSkinMesh.sharedMesh.colors = meshColors;
        this.enabled = false;
    }
}
