/*
 * Queues colored line segments from any caller and draws them after this camera renders. AddLine
 * appends under a lock, and OnPostRender draws every queued segment with one shared alpha-blended
 * material, then empties the queue, so each segment shows for a single frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraLineMaker : MonoBehaviour
{
	public struct LineInfo
	{
		public Vector3 m_Start;

		public Vector3 m_End;

		public Color m_Coolr;
	}

	private static Material s_comMaterial = null;

	private List<CameraLineMaker.LineInfo> m_LineList = new List<CameraLineMaker.LineInfo>();

	private static void _CreateMaterial()
	{
		// The material is static, so it is built once and shared by every instance, and the hide
		// flags keep it hidden and unsaved.
		if (s_comMaterial == null)
		{
			s_comMaterial = new Material("Shader \"Lines/Colored Blended\" {SubShader { Pass {  Blend SrcAlpha OneMinusSrcAlpha  ZWrite Off Cull Off Fog { Mode Off }  BindChannels { Bind \"vertex\", vertex Bind \"color\", color }} } }");
			s_comMaterial.hideFlags = HideFlags.HideAndDontSave;
			s_comMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
		}
	}

	private void Start()
	{
		CameraLineMaker._CreateMaterial();
	}

	public void AddLine(Vector3 st, Vector3 ed, Color color)
	{
		CameraLineMaker.LineInfo line = default(CameraLineMaker.LineInfo);
		line.m_Start = st;
		line.m_End = ed;
		line.m_Coolr = color;
		lock (this.m_LineList)
		{
			this.m_LineList.Add(line);
		}
	}

	private void _ProcessGL()
	{
		// Start must already have created the material.
		CameraLineMaker.s_comMaterial.SetPass(0);
		GL.PushMatrix();
		GL.Begin(1);
		lock (this.m_LineList)
		{
			foreach (CameraLineMaker.LineInfo line in this.m_LineList)
			{
				GL.Color(line.m_Coolr);
				GL.Vertex3(line.m_Start.x, line.m_Start.y, line.m_Start.z);
				GL.Vertex3(line.m_End.x, line.m_End.y, line.m_End.z);
			}
			this.m_LineList.Clear();
		}
		GL.End();
		GL.PopMatrix();
	}

	private void OnPostRender()
	{
		this._ProcessGL();
	}
}
