/*
 * Decides each frame whether registered BeCoverDisplay characters are behind scene geometry, and
 * tells each one to hide or show. LateUpdate runs whatever myUpdate points to. turnOn and turnOff
 * swap it between on and off, and turnOff also shows every registered display. While on, every
 * PERFRAME display is tested each frame, and the BYTURNS array is walked round-robin, rayCount
 * entries per frame. Each test casts rays along the camera's forward direction and reads a 32x32
 * bit mask at the hit UV.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 被挡检测结合Alpha通道，即如果人物罩子部分颜色信息有Alpha值则算作被挡。
/// </summary>
public class BeCoverManager : MonoBehaviour {
    
    public Material[] coverMat;
    private Vector3 CameraForward;

    private int beCover;
    /// <summary>
    /// hideOrShow sets countPos before each beCoverRayCastWithAlpha call, and the fields here are
    /// scratch space for that method, so the two must run one at a time.
    /// </summary>
    private Vector3 countPos;
    private Vector3 viewPos;
    private RaycastHit hit;
    private meshStruct meshData;
    private int matIdx;
    private Mesh mesh;
    private int triIdx;
    private float p0, p1, p2;
    private int[] tr;
    private Vector2 pixelUV;
    private int uvX;
    private int uvY;
    private byte b;

    /// <summary>
    /// Keyed by the hit GameObject's instance ID and filled on the first hit, so each object's
    /// triangles and masks are fetched once.
    /// </summary>
    private Dictionary<int, meshStruct> meshDataMap = new Dictionary<int, meshStruct>();

    void OnDestroy() {
        MRelease.ClearAllObjectPoint(this);
    }

    void Awake() {
        Instance = this;
        myUpdate = off;
    }

    // 第一次测试时所有人物状态改为LateUpdate(全局)
    void LateUpdate() {
        myUpdate();
    }

    public static BeCoverManager Instance = null;

    public bool beCoverRayCastWithAlpha() {
        // A point outside the main camera's viewport (x or y outside 0..1) never counts as
        // covered.
        viewPos = Camera.main.WorldToViewportPoint(countPos);
        if (viewPos.x > 1 || viewPos.x < 0 || viewPos.y > 1 || viewPos.y < 0) {
            return false;
        }
        // Starts 100 units behind the point toward the camera and casts 100 units forward, so only
        // layer-9 colliders between the camera side and the point are hit.
        if (Physics.Raycast(countPos - 100 * CameraForward, CameraForward, out hit, 100, 1 << 9)) {
            // A layer-9 hit with no MeshFilter has no mask to read, so it counts as covered
            // outright.
            if (hit.collider.gameObject.GetComponent<MeshFilter>() == null) return true;

            matIdx = 0;
            // On the first hit, the mask for each submesh is loaded from Scene/AlphaTest/<main
            // texture name>Txt for the material at the same index. A missing asset leaves that
            // slot null and logs a warning.
            if (!meshDataMap.TryGetValue(hit.collider.gameObject.GetInstanceID(), out meshData)) {
                meshData = new meshStruct();

                meshData.mesh = hit.collider.gameObject.GetComponent<MeshFilter>().mesh;
                meshData.triangles = meshData.mesh.triangles;
                meshData.subTriArr = new int[meshData.mesh.subMeshCount][];
                meshData.subTriTxt = new byte[meshData.mesh.subMeshCount][];
                for (int i = 0; i < meshData.mesh.subMeshCount; i++) {
                    meshData.subTriArr[i] = meshData.mesh.GetTriangles(i);
                    TextAsset ta = Resources.Load(outputFolderPath + '/' + hit.collider.renderer.materials[i].mainTexture.name + "Txt") as TextAsset;
                    if (ta) {
                        meshData.subTriTxt[i] = ta.bytes;
                    } else {
                        Debug.LogWarning(outputFolderPath + '/' + hit.collider.renderer.materials[i].mainTexture.name + "Txt is NULL");
                    }
                }

                meshDataMap.Add(hit.collider.gameObject.GetInstanceID(), meshData);
            }
            // With several submeshes, the hit triangle's three vertex indices are looked up in
            // each submesh's triangle list to find which material's mask applies. A single-submesh
            // mesh keeps matIdx 0.
            if (meshData.mesh.subMeshCount > 1) {
                matIdx = -1;
                triIdx = hit.triangleIndex;
                p0 = meshData.triangles[triIdx * 3];
                p1 = meshData.triangles[triIdx * 3 + 1];
                p2 = meshData.triangles[triIdx * 3 + 2];
                if (matIdx == -1) {
                    for (int i = 0; i < meshData.mesh.subMeshCount; i++) {
                        for (int j = 0; j < meshData.subTriArr[i].Length; j += 3) {
                            if (meshData.subTriArr[i][j] == p0 && meshData.subTriArr[i][j + 1] == p1 && meshData.subTriArr[i][j + 2] == p2) {
                                matIdx = i;
                                break;
                            }
                        }
                        if (matIdx != -1) break;
                    }
                }
            }

            pixelUV = hit.textureCoord;
            // The modulo wraps tiled UVs, so u = 1.25 gives 40 % 32 = column 8. A missing mask
            // then counts as not covered.
            uvX = (int)((pixelUV.x * 32f) % 32f);
            uvY = (int)((pixelUV.y * 32f) % 32f);
            if (meshData.subTriTxt[matIdx] == null) return false;

            // Each mask row is 4 bytes (32 bits), most significant bit first. For uv (0.3, 0.5),
            // uvX is 9 and uvY is 16, so the byte is 16*4 + 9/8 = 65 and the bit is 7 - 1 = 6.
            b = meshData.subTriTxt[matIdx][uvY * 4 + uvX / 8];
            return ((b >> (7 - uvX % 8)) & 1) == 1;
        }
        return false;
    }

    private void hideOrShow(BeCoverDisplay bcd) {
        beCover = 0;
        // Samples three points above the anchor: 0.25 up, then 0.26 up and 0.01 left, then 0.27 up
        // and 0.01 right.
        countPos = bcd.APControl.position;

        countPos.y += baseY;
        if (beCoverRayCastWithAlpha()) ++beCover;
        countPos.y += offsetY;
        countPos.x -= offsetX;
        if (beCoverRayCastWithAlpha()) ++beCover;
        countPos.y += offsetY;
        countPos.x += 2 * offsetX;
        if (beCoverRayCastWithAlpha()) ++beCover;

        // A mixed result leaves the display in its last state, so a partly covered character
        // neither hides nor shows.
        if (beCover == 3) {
            bcd.hide();
        } else if (beCover == 0) {
            bcd.show();
        }
    }
    private void off() {
    }
    private void on() {
        CameraForward = Camera.main.transform.forward;
        // 判定要求高的一直检测
        foreach (BeCoverDisplay it in perFrame) {
            hideOrShow(it);
        }
        // 判断要求低的轮流判断（rayCount个足够了）
        for (int i = 0; i < rayCount; ++i) {
            // nowAt wraps to 0 after the last entry. If the list shrank below nowAt, that pass
            // only resets it. With 5 entries, each one is tested every 2 or 3 frames.
            if (nowAt < count) {
                hideOrShow(byTurns[nowAt]);
                if (nowAt + 1 == count) {
                    nowAt = 0;
                } else {
                    ++nowAt;
                }
            } else {
                nowAt = 0;
            }
        }
    }

    public void turnOff() {
        foreach (BeCoverDisplay it in perFrame) {
            it.show();
        }
        for (int i = 0; i < count; ++i) {
            byTurns[i].show();
        }
        myUpdate = off;
    }

    public void turnOn() {
        myUpdate = on;
    }

    public void register(BeCoverDisplay bcd) {
        if (bcd.type == TESTTYPE.UNKNOWN) {
            bcd.type = TESTTYPE.BYTURNS;
        }
        switch (bcd.type) {
            case TESTTYPE.BYTURNS:
                // A full array grows by addCount (64) slots, keeping the existing order.
                if (count == byTurns.Length) {
                    BeCoverDisplay[] temp = new BeCoverDisplay[count + addCount];
                    for (int i = 0; i < count; ++i) {
                        temp[i] = byTurns[i];
                    }
                    byTurns = temp;
                }
                byTurns[count] = bcd;
                ++count;
                break;
            case TESTTYPE.PERFRAME:
                perFrame.Add(bcd);
                break;
        }
    }

    public void unRegister(BeCoverDisplay bcd) {
        switch (bcd.type) {
            case TESTTYPE.UNKNOWN:
                Debug.LogWarning(bcd.name + " TESTTYPE UNKNOWN.");
                break;
            case TESTTYPE.BYTURNS:
                // Later entries shift left. nowAt drops by one when the removed entry sat before
                // it, so the same display stays next in turn.
                for (int i = 0; i < count; ++i) {
                    if (byTurns[i] == bcd) {
                        if (i < nowAt) {
                            --nowAt;
                        }
                        --count;
                        for (int j = i; j < count; ++j) {
                            byTurns[j] = byTurns[j + 1];
                        }
                        break;
                    }
                }
                break;
            case TESTTYPE.PERFRAME:
                perFrame.Remove(bcd);
                break;
        }
    }

    private class meshStruct {
        public Mesh mesh;
        public int[] triangles;
        public int[][] subTriArr;
        public byte[][] subTriTxt;
    };

    public enum TESTTYPE {
        UNKNOWN,
        BYTURNS,
        PERFRAME,
    }

    private int nowAt = 0; // 轮流检测列表中下一个待检测的位置。
    private int count = 0; // 待检测列表长度，为待检测列表可插入位置。
    private System.Action myUpdate;

    // 每帧检测的人物。
    private List<BeCoverDisplay> perFrame = new List<BeCoverDisplay>();
    // 分时段检测的人物列表
    private BeCoverDisplay[] byTurns = new BeCoverDisplay[addCount];

    // 每帧轮流检测的人数。
    private const int rayCount = 2;

    // 检测射线长度
    private const int rayDistance = 100;
    private const float baseY = 0.25f;
    private const float offsetY = 0.01f;
    private const float offsetX = 0.01f;

    // AddSize
    private const int addCount = 64;

    private const string outputFolderPath = "Scene/AlphaTest";
}
