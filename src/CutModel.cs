/*
 * Splits the skinned meshes in SourceSkinMeshes into one skinned mesh per bone named in sCutBones,
 * holding the vertices weighted to that bone or its descendants, and binds each to a stripped copy
 * of the "Reference" bone hierarchy under PartObj. CuttingModel drives the pass: it collects
 * CutBone, copies the skeleton with CreateNewBones, then for each cut bone fills the vertex caches
 * with CreateCache, builds a part mesh per source with GenerateMesh, clears the caches, merges the
 * parts with CombineMeshes and rebinds bones with BindNewBones. A bone named "Hips" instead gets a
 * copy of all source meshes through CopyMesh. Setting then drops empty results, destroys temporary
 * objects and hides PartObj.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class CutModel:MonoBehaviour{

	/// <summary>
	/// 效果模式
	/// </summary>
	public GameObject PartObj;

	/// <summary>
	/// 需要分割的网格
	/// </summary>
	public List<SkinnedMeshRenderer> SourceSkinMeshes = new List<SkinnedMeshRenderer>();

	/// <summary>
	/// 效果切分的骨骼
	/// </summary>
	public List<Transform> CutBone = new List<Transform>();
	
	/// <summary>
	/// Root of the copied "Reference" hierarchy; BindNewBones maps bones onto its descendants by
	/// name.
	/// </summary>
	private Transform NewBone;
	
	/// <summary>
	/// Parent of the temporary "PartSkinMesh" objects made by GenerateMesh; Setting destroys it
	/// with all its children.
	/// </summary>
	private GameObject DestroyObj;
	
	/// <summary>
	/// Filled in CutBone order, so entry j belongs to CutBone[j] until Setting removes the null
	/// entries.
	/// </summary>
	private List<SkinnedMeshRenderer> TargetSkinMeshes = new List<SkinnedMeshRenderer>();
	
	/// <summary>
	/// Part meshes for the current cut bone, one per source mesh that had matching vertices;
	/// CombineMeshes merges and then empties it.
	/// </summary>
	private List<SkinnedMeshRenderer> PartSkinMeshes = new List<SkinnedMeshRenderer>();

	/// <summary>
	/// Names of the current cut bone and all its descendants, since GetComponentsInChildren
	/// includes the transform it is called on.
	/// </summary>
	private List<String> boneNames = new List<String>();
	
	private List<BoneWeight> boneWeights = new List<BoneWeight>();
	
	private List<Vector3> vertices = new List<Vector3>();
	
	private List<Vector3> normals = new List<Vector3>();
	
	private List<Vector4> tangents = new List<Vector4>();
	
	private List<Vector2> uv = new List<Vector2>();
	
	private List<Vector2> uv1 = new List<Vector2>();
	
	private List<Vector2> uv2 = new List<Vector2>();
	
	private List<Color> colors = new List<Color>();
	
	private List<Color32> colors32 = new List<Color32>();
	
	/// <summary>
	/// Maps a source vertex index to its position in the cache lists; if source vertices 5, 8 and
	/// 12 are kept, it holds 5→0, 8→1, 12→2 and vertexCount is 3.
	/// </summary>
	private Dictionary<int, int> indices = new Dictionary<int, int>();

	public List<String> sCutBones = new List<String>();

	/// <summary>
	/// Cut bones that produced no vertices; Setting removes them from CutBone.
	/// </summary>
	private List<String> sDelCutBones = new List<String>();

	private int vertexCount = 0;


	// Use this for initialization
	void Start () {
	
	}

	/// <summary>
	/// 效果切模
	/// </summary>
	public void CuttingModel()
	{
		// Every descendant is matched by name, so a name carried by two transforms adds both to
		// CutBone.
		Transform[] atmp = this.GetComponentsInChildren<Transform>();
		for( int i = 0;i<atmp.Length;i++)
		{
			for( int j = 0;j<sCutBones.Count;j++)
			{
				if( atmp[i].name == sCutBones[j])
				{
					CutBone.Add(atmp[i]);
				}
			}
		}
		// Returns before any object is created when there is nothing to cut.
		if (SourceSkinMeshes.Count == 0 || CutBone.Count == 0) return;
		
		CreateNewBones();
		
		for (int j = 0; j < CutBone.Count; j++)
		{
			Transform[] partBones = CutBone[j].GetComponentsInChildren<Transform>();
			boneNames.Clear();
			for (int i = 0; i < partBones.Length; i++)
			{
				boneNames.Add(partBones[i].name);
			}
			
			// The "Hips" entry takes the whole source meshes without filtering vertices, so the
			// caches are not used for it.
			if (CutBone[j].name == "Hips")
			{
				CopyMesh (CutBone[j].name);
			}else
			{
				for (int i = 0; i < SourceSkinMeshes.Count; i++)
				{
					// GenerateMesh reads the caches built here, and clearing them before the next
					// source mesh keeps one mesh's vertex indices from being applied to another.
					CreateCache(SourceSkinMeshes[i]);
					GenerateMesh(SourceSkinMeshes[i]);
					ClearCache();
				}
				CombineMeshes(CutBone[j].name);
			}
			// Binding goes by index j; a skipped bone with no vertices holds a null
			// TargetSkinMeshes entry so later indices stay aligned.
			BindNewBones(j);
		}
		Setting();
	}
	/// <summary>
	/// 设定相关参数
	/// </summary>
	private void Setting()
	{
		// Null placeholders are removed only here, after every BindNewBones call has used the
		// index alignment.
		TargetSkinMeshes.RemoveAll(m => m == null);
		for (int j = 0; j < TargetSkinMeshes.Count; j++)
		{
			TargetSkinMeshes[j].castShadows = false;
			TargetSkinMeshes[j].receiveShadows = false;
			TargetSkinMeshes[j].useLightProbes = true;
		}
		
		// For each name only the first matching CutBone entry is removed.
		for (int j = 0; j < sDelCutBones.Count; j++)
		{
			for (int i = 0; i < CutBone.Count; i++)
			{
				if( CutBone[i].name == sDelCutBones[j])
				{
					CutBone.RemoveAt(i);
					break;
				}
			}
		}
		UnityEngine.Object.Destroy(DestroyObj);
		
		// Copies this object's scale so the parts match the source model's size.
		PartObj.transform.localScale = this.transform.localScale;
		
		PartObj.SetActive(false);
	}
	/// <summary>
	/// 清除
	/// </summary>
	private void ClearCache()
	{
		boneWeights.Clear();
		vertices.Clear();
		normals.Clear();
		tangents.Clear();
		uv.Clear();
		uv1.Clear();
		uv2.Clear();
		colors.Clear();
		colors32.Clear();
		indices.Clear();
		vertexCount = 0;
	}
	/// <summary>
	/// 骨骼信息存储
	/// </summary>
	private void CreateCache(SkinnedMeshRenderer sourceSkinMesh)
	{
		Mesh tmpMesh = sourceSkinMesh.sharedMesh;
		int boneIndex;
		// A vertex is kept when any influence with non-zero weight points at a bone in boneNames;
		// e.g. weight0 on an outside bone and weight1 on the cut bone still keeps it, and continue
		// skips the remaining checks.
		for (int i = 0; i < tmpMesh.vertexCount; i++)
		{
			if (tmpMesh.boneWeights[i].weight0 != 0)
			{
				boneIndex = tmpMesh.boneWeights[i].boneIndex0;
				if (boneNames.Contains(sourceSkinMesh.bones[boneIndex].name ) )
				{
					AddVertex(i, tmpMesh);
					continue;
				}
			}
			if (tmpMesh.boneWeights[i].weight1 != 0)
			{
				boneIndex = tmpMesh.boneWeights[i].boneIndex1;
				if (boneNames.Contains(sourceSkinMesh.bones[boneIndex].name ) )
				{
					AddVertex(i, tmpMesh);
					continue;
				}
			}
			if (tmpMesh.boneWeights[i].weight2 != 0)
			{
				boneIndex = tmpMesh.boneWeights[i].boneIndex2;
				if (boneNames.Contains(sourceSkinMesh.bones[boneIndex].name ) )
				{
					AddVertex(i, tmpMesh);
					continue;
				}
			}
			if (tmpMesh.boneWeights[i].weight3 != 0)
			{
				boneIndex = tmpMesh.boneWeights[i].boneIndex3;
				if (boneNames.Contains(sourceSkinMesh.bones[boneIndex].name ) )
				{
					AddVertex(i, tmpMesh);
				}
			}
		}
	}
	/// <summary>
	/// 添加模型相关属性
	/// </summary>
	void AddVertex(int i, Mesh sourceMesh)
	{
		// A vertex already cached is ignored, so each source vertex appears at most once.
		if (indices.ContainsKey(i)) return;
		
		// Each attribute is appended only when the source mesh has it, so every non-empty cache
		// list grows in step with vertexCount.
		if (sourceMesh.boneWeights.Length != 0)
		{
			boneWeights.Add(sourceMesh.boneWeights[i]);
		}
		if (sourceMesh.vertices.Length != 0)
		{
			vertices.Add(sourceMesh.vertices[i]);
		}
		if (sourceMesh.normals.Length != 0)
		{
			normals.Add(sourceMesh.normals[i]);
		}
		if (sourceMesh.tangents.Length != 0)
		{
			tangents.Add(sourceMesh.tangents[i]);
		}
		if (sourceMesh.uv.Length != 0)
		{
			uv.Add(sourceMesh.uv[i]);
		}
		if (sourceMesh.uv1.Length != 0)
		{
			uv1.Add(sourceMesh.uv1[i]);
		}
		if (sourceMesh.uv2.Length != 0)
		{
			uv2.Add(sourceMesh.uv2[i]);
		}
		if (sourceMesh.colors.Length != 0)
		{
			colors.Add(sourceMesh.colors[i]);
		}
		if (sourceMesh.colors32.Length != 0)
		{
			colors32.Add(sourceMesh.colors32[i]);
		}
		// The vertex's position in the cache lists is recorded before the counter moves on.
		indices.Add(i, vertexCount);
		vertexCount++;
	}
	/// <summary>
	/// 制作网格
	/// </summary>
	void GenerateMesh(SkinnedMeshRenderer sourceSkinMesh)
	{
		// No vertex of this source mesh belongs to the cut bone, so no part mesh is added.
		if (vertexCount == 0) return;
		
		Mesh tmpMesh = sourceSkinMesh.sharedMesh;
		
		List<int> triangles = new List<int>();
		
		// A triangle is kept only if all three corners were cached, and its corners are remapped;
		// with the mapping above, (5,8,12) becomes (0,1,2) while (5,8,20) is dropped if 20 was not
		// cached.
		for (int i = 0; i < tmpMesh.triangles.Length/3f; i++)
		{
			if (indices.ContainsKey(tmpMesh.triangles[i*3]) &&
			    indices.ContainsKey(tmpMesh.triangles[i*3+1]) &&
			    indices.ContainsKey(tmpMesh.triangles[i*3+2]))
			{
				for (int j = 0; j < 3; j++) {
					triangles.Add(indices[tmpMesh.triangles[i*3+j]]);
				}
			}
		}
		
		
		// Vertices are assigned before triangles because Unity rejects triangle indices beyond the
		// current vertex count.
		Mesh mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		mesh.normals = normals.ToArray();
		mesh.tangents = tangents.ToArray();
		mesh.uv = uv.ToArray();
		mesh.colors = colors.ToArray();
		mesh.colors32 = colors32.ToArray();
		
		mesh.triangles = triangles.ToArray();
		
		mesh.boneWeights = boneWeights.ToArray();
		// Bindposes are reused as they are because the copied bone weights still index the source
		// bones array, which the part renderer also takes.
		mesh.bindposes = tmpMesh.bindposes;
		
		mesh.Optimize();
		
		if(DestroyObj == null) DestroyObj = new GameObject("DestroyObj");
		
		
		GameObject partObj = new GameObject("PartSkinMesh");
		partObj.transform.parent = DestroyObj.transform;
		
		SkinnedMeshRenderer partSkinMesh = partObj.AddComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
		
		partSkinMesh.sharedMesh = mesh;
		partSkinMesh.bones = sourceSkinMesh.bones;
		partSkinMesh.materials = sourceSkinMesh.materials;
		
		PartSkinMeshes.Add(partSkinMesh);
	}
	/// <summary>
	/// 网格融合
	/// </summary>
	void CombineMeshes(String meshName)
	{
		// An empty result still adds a TargetSkinMeshes entry, and the name is recorded so Setting
		// can drop the bone.
		if (PartSkinMeshes.Count == 0){
			sDelCutBones.Add(meshName);
			TargetSkinMeshes.Add(null);
			return;
		}
		
		if(PartObj == null) PartObj = new GameObject("TargetObj");
		
		GameObject targetObj = new GameObject(meshName);
		targetObj.transform.parent = PartObj.transform;
		
		List<CombineInstance> newMeshes = new List<CombineInstance>();
		
		List<Transform> newBones = new List<Transform>();
		
		List<Material> newMaterial = new List<Material>();
		
		for (int i = 0; i < PartSkinMeshes.Count; i++)
		{
			CombineInstance instance = new CombineInstance();
			instance.mesh = PartSkinMeshes[i].sharedMesh;
			newMeshes.Add(instance);
			
			// Bones and materials are appended per part in the same order as newMeshes.
			newBones.AddRange(PartSkinMeshes[i].bones);
			
			newMaterial.AddRange(PartSkinMeshes[i].materials);
		}
		
		SkinnedMeshRenderer targetSkinMesh = targetObj.AddComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
		
		targetSkinMesh.sharedMesh = new Mesh();
		// mergeSubMeshes false keeps one submesh per source submesh to line up with the appended
		// materials; useMatrices false ignores the instances' transforms.
		targetSkinMesh.sharedMesh.CombineMeshes(newMeshes.ToArray(), false, false);
		
		targetSkinMesh.bones = newBones.ToArray();
		
		targetSkinMesh.materials = newMaterial.ToArray();
		
		TargetSkinMeshes.Add(targetSkinMesh);
		
		for (int i = 0; i < PartSkinMeshes.Count; i++)
		{
			// Only the renderer components go now; their empty GameObjects stay under DestroyObj
			// until Setting destroys it.
			UnityEngine.Object.DestroyImmediate(PartSkinMeshes[i]);
		}
		PartSkinMeshes.Clear();
	}
	/// <summary>
	/// 复制网格
	/// </summary>
	void CopyMesh(String meshName)
	{
		// Works like CombineMeshes but takes the full source meshes and destroys nothing.
		if(PartObj == null) PartObj = new GameObject("TargetObj");
		
		GameObject targetObj = new GameObject(meshName);
		targetObj.transform.parent = PartObj.transform;
		
		List<CombineInstance> newMeshes = new List<CombineInstance>();
		
		List<Transform> newBones = new List<Transform>();
		
		List<Material> newMaterial = new List<Material>();
		
		for (int i = 0; i < SourceSkinMeshes.Count; i++)
		{
			CombineInstance instance = new CombineInstance();
			instance.mesh = SourceSkinMeshes[i].sharedMesh;
			newMeshes.Add(instance);
			
			newBones.AddRange(SourceSkinMeshes[i].bones);
			
			newMaterial.AddRange(SourceSkinMeshes[i].materials);
		}
		
		SkinnedMeshRenderer targetSkinMesh = targetObj.AddComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
		
		targetSkinMesh.sharedMesh = new Mesh();
		targetSkinMesh.sharedMesh.CombineMeshes(newMeshes.ToArray(), false, false);
		
		targetSkinMesh.bones = newBones.ToArray();
		
		targetSkinMesh.materials = newMaterial.ToArray();

		TargetSkinMeshes.Add(targetSkinMesh);
	}
	/// <summary>
	/// 添加效果新骨骼文件
	/// </summary>
	void CreateNewBones()
	{
		// Expects a direct child named "Reference"; without one, targetBonesRoot is null and the
		// next line throws.
		Transform targetBonesRoot = transform.FindChild("Reference");
		
		GameObject tmpBone = (GameObject)UnityEngine.Object.Instantiate(targetBonesRoot.gameObject);
		
		// Instantiate adds "(Clone)" to the name, so it is reset to match the source root.
		tmpBone.name = "Reference";
		
		if(PartObj == null){ PartObj = new GameObject("PartObj");}
		
		tmpBone.transform.parent = PartObj.transform;
		
		NewBone = tmpBone.transform;
		
		MeshRenderer[] meshRenderers = tmpBone.GetComponentsInChildren<MeshRenderer>();
		for (int i = 0; i < meshRenderers.Length; i++)
		{
			UnityEngine.Object.DestroyImmediate(meshRenderers[i]);
		}
		
		SkinnedMeshRenderer[] skinMeshRenderers = tmpBone.GetComponentsInChildren<SkinnedMeshRenderer>();
		for (int i = 0; i < skinMeshRenderers.Length; i++)
		{
			UnityEngine.Object.DestroyImmediate(skinMeshRenderers[i]);
		}
		
		// Joints are removed before rigidbodies because Unity refuses to remove a Rigidbody that a
		// Joint still depends on.
		Joint[] joints = tmpBone.GetComponentsInChildren<Joint>();
		for (int i = 0; i < joints.Length; i++)
		{
			UnityEngine.Object.DestroyImmediate(joints[i]);
		}
		
		Rigidbody[] rigidbodys = tmpBone.GetComponentsInChildren<Rigidbody>();
		for (int i = 0; i < rigidbodys.Length; i++)
		{
			UnityEngine.Object.DestroyImmediate(rigidbodys[i]);
		}
		
		Collider[] colliders = tmpBone.GetComponentsInChildren<Collider>();
		for (int i = 0; i < colliders.Length; i++)
		{
			UnityEngine.Object.DestroyImmediate(colliders[i]);
		}
	}
	
	/// <summary>
	/// Replaces each bone of TargetSkinMeshes[index] with the copied transform of the same name,
	/// and uses the copy named like CutBone[index] as the root bone.
	/// </summary>
	void BindNewBones(int index)
	{
		// An index past the list means no result was added for this cut bone, so there is nothing
		// to bind.
		if( index >= TargetSkinMeshes.Count)
		{
			return;
		}
		
		if (NewBone == null || TargetSkinMeshes[index] == null) return;
		
		Transform tmpNewBone = null;
		Transform[] tmpNewBones = NewBone.GetComponentsInChildren<Transform>();
		
		List<Transform> combineBones = new List<Transform>();
		
		for (int i = 0; i < TargetSkinMeshes[index].bones.Length; i++)
		{
			for (int j = 0; j < tmpNewBones.Length; j++)
			{
				if (tmpNewBones[j].name == CutBone[index].name)
				{
					tmpNewBone = tmpNewBones[j];
				}
				if (TargetSkinMeshes[index].bones[i].name == tmpNewBones[j].name)
				{
					combineBones.Add(tmpNewBones[j]);
					break;
				}
			}
		}
		
		TargetSkinMeshes[index].bones = combineBones.ToArray();
		if (tmpNewBone != null)
		{
			TargetSkinMeshes[index].rootBone = tmpNewBone;
		}
	}
}
