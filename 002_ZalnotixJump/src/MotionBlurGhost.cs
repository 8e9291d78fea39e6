/*
 * Ghost component driven by MotionBlur. It displays the source mesh, keeps its own copy of vertex
 * colors whose alpha it overwrites for fading, and toggles its renderer to show or hide.
 */
using UnityEngine;

[AddComponentMenu("MotionBlur/MotionBlurGhost")]
public class MotionBlurGhost : MonoBehaviour {

    #region private members
    private Renderer    m_rRenderer = null;
    private MeshFilter  m_rMeshFilter = null;
    private Color[]     m_oVertexColors = null;
    #endregion



    #region private methods
    private void Awake()
    {
        m_rRenderer = renderer;
        m_rMeshFilter = GetComponent<MeshFilter>();
    }
    #endregion



    #region public methods
    public void SetMeshToGhost( Mesh a_rMeshToGhost )
    {

        m_rMeshFilter.mesh = a_rMeshToGhost;
        gameObject.transform.localScale = Vector3.one;

        // Cloned so that alpha writes in SetOpacity never alter the source mesh's color array.
        m_oVertexColors = (Color[])a_rMeshToGhost.colors.Clone();
    }

    public void UpdateMeshUV( Mesh a_rMeshToGhost )
    {
        m_rMeshFilter.mesh.uv = a_rMeshToGhost.uv;
    }

    /// <summary>
    /// Every vertex gets the same alpha, while RGB stays as cloned.
    /// </summary>
    public void SetOpacity( float a_fOpacity )
    {
        for (int i = 0; i < m_oVertexColors.Length; ++i) {
            m_oVertexColors [i].a = a_fOpacity;
        }

        m_rMeshFilter.mesh.colors = m_oVertexColors;
	}
    public void Show()
    {
        if (m_rRenderer.enabled == false) {
			m_rRenderer.enabled = true;
		}
	}

    public void Hide()
    {
        if (m_rRenderer != null && m_rRenderer.enabled == true) {
			m_rRenderer.enabled = false;
			gameObject.transform.localScale = Vector3.one;
		}
	}
    #endregion
}
