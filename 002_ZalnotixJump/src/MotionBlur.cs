/*
 * Draws a motion-blur trail behind an object, using a pool of child "ghost" objects that copy its
 * mesh. The ghosts are placed along the object's recent path, with fading opacity. Each LateUpdate
 * first brings the ghost count in line with quality and pushes mesh swaps to the ghosts. It then
 * appends the current transform to a time-ordered history, whose snapshots are recycled through a
 * pool, and then positions ghosts. World mode interpolates along the recorded history, while Local
 * mode extrapolates along localVelocity. A ghost index passed by ref through placement and then
 * HideUnusedGhost guarantees that every ghost not placed this frame is hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;



[AddComponentMenu("MotionBlur/MotionBlur")]
public class MotionBlur : MonoBehaviour {

	#region public enums
	/// <summary>
	/// Mapped to interpolation ease types by GetFadeEaseType, which falls back to the circular
	/// curve.
	/// </summary>
	public enum EFadeInType
	{
		Linear,
		Circular,
		Exponential,
	}

	/// <summary>
	/// World spaces ghosts over recorded past positions; Local spreads them from the current
	/// position toward a point pushed by persistenceDuration * localVelocity.
	/// </summary>
	public enum EMotionBlurMode
	{
		World,
		Local,
	}
	#endregion



    #region private class
	/// <summary>
	/// Snapshot of world position, rotation, lossy scale and capture time; recycled instances are
	/// refilled by SaveFromTransform, which overwrites every field including saveTime.
	/// </summary>
	class TransformSave
	{
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 lossyScale;
		public float saveTime;

		public TransformSave(Transform a_rTransform)
		{
			SaveFromTransform( a_rTransform );
		}

		public void SaveFromTransform( Transform a_rTransform )
		{
			position = a_rTransform.position;
			rotation = a_rTransform.rotation;
			lossyScale = a_rTransform.lossyScale;
			saveTime = Time.time;
		}

		public void LoadToTransform ( Transform a_rTransform )
		{
			a_rTransform.position = position;
			a_rTransform.rotation = rotation;

			Transform rTransformParent = a_rTransform.parent;

			a_rTransform.localScale = Vector3.one;

			if( a_rTransform.parent != rTransformParent ){
				a_rTransform.parent = rTransformParent;
			}
		}

		/// <summary>
		/// Interpolates position only, without clamping the percent; for example, begin (0,0,0),
		/// end (2,0,0) and 0.25 give (0.5,0,0), and the rotation is copied from the begin snapshot.
		/// </summary>
		static public void LoadInterpolatedTransform( Transform a_rTransform, TransformSave a_rTransformBegin, TransformSave a_rTransformEnd, float a_fInterpolationPercent)
		{
			a_rTransform.position = a_rTransformBegin.position + (a_rTransformEnd.position - a_rTransformBegin.position) * a_fInterpolationPercent;
			a_rTransform.rotation = a_rTransformBegin.rotation;

			Transform rTransformParent = a_rTransform.parent;

			a_rTransform.localScale = Vector3.one;

			if( a_rTransform.parent != rTransformParent ){
				a_rTransform.parent = rTransformParent;
			}
		}
	}
    #endregion



    #region public members
	/// <summary>
	/// Length of the trail in seconds; ghosts are spaced persistenceDuration / quality seconds
	/// apart.
	/// </summary>
	public float persistenceDuration = 0.25f;
	/// <summary>
	/// Target ghost count, reconciled every LateUpdate by creating or destroying ghosts.
	/// </summary>
	public int quality = 4;
	/// <summary>
	/// Shifts every stored history position by localVelocity * deltaTime each frame, so the trail
	/// drifts; also sets the far end of the Local-mode trail.
	/// </summary>
	public Vector3 localVelocity;
	public Vector3 offset;
	public float opacity = 1f;
	public EFadeInType fadeType = EFadeInType.Circular;

	public EMotionBlurMode movementMode;
    #endregion



    #region private members
	/// <summary>
	/// Static, so all MotionBlur instances share it; it is keyed by main texture name, so textures
	/// sharing a name share one ghost material.
	/// </summary>
	static Dictionary<string, Material> Materials = new Dictionary<string, Material>();
	List<MotionBlurGhost> m_oGhosts = new List<MotionBlurGhost>(); 
	/// <summary>
	/// Ordered oldest first; trimming keeps the oldest entry that still brackets the start of the
	/// persistence window.
	/// </summary>
	List<TransformSave>	m_oTransformHistory = new List<TransformSave>();
	Stack<TransformSave>	m_oTransformHistoryPool = new Stack<TransformSave>();

	TransformSave _rTransformSaveBegin, _rTransformSaveEnd;

	Renderer m_rRenderer = null;
	MeshFilter m_rMeshFilter = null;
	Transform m_rTransform = null;
	/// <summary>
	/// Mesh last given to the ghosts; compared against the filter's mesh each frame to detect
	/// swaps.
	/// </summary>
	Mesh	m_rLastSetMeshToGhost = null;
	/// <summary>
	/// Set by RequestMeshUVUpdate and consumed in the next LateUpdate, but only while at least one
	/// ghost exists.
	/// </summary>
	bool	m_bUpdateMeshUVRequested = false;
    #endregion



    #region private methods
    /// <summary>
    /// Both the renderer and the mesh filter must resolve (here or on the parent) before
    /// CreateGhosts, which reads the mesh and material from them.
    /// </summary>
    private void Awake()
	{
		m_rTransform = transform;
		m_rRenderer = renderer; 
		if( m_rRenderer == null )
		{
			// Falls back to the parent's renderer, if there is a parent.
			m_rRenderer = transform.parent != null ? transform.parent.renderer : null;
			
			if( m_rRenderer == null )
			{
				Debug.LogError("The motion blur cannot be apply on an object without renderer.");
			}
		}

		m_rMeshFilter = GetComponent<MeshFilter>();
		if( m_rMeshFilter == null )
		{
			m_rMeshFilter = transform.parent != null ? transform.parent.GetComponent<MeshFilter>() : null;
			
			if( m_rMeshFilter == null )
			{
				Debug.LogError("The motion blur cannot be apply on an object without a mesh filter.");
			}
		}

		CreateGhosts (quality);
	}

	/// <summary>
	/// Ghosts are separate child objects with their own renderers, so they must be hidden
	/// explicitly.
	/// </summary>
	private void OnDisable()
	{
		HideGhosts ();
	}

	private void OnDestroy()
	{
		foreach (MotionBlurGhost rGhost in m_oGhosts)
		{
			if (rGhost != null && rGhost.gameObject != null) Destroy( rGhost.gameObject );
		}
	}

	/// <summary>
	/// Order matters: the ghost count and mesh are settled first, then this frame's transform is
	/// recorded, then the ghost placement reads that history.
	/// </summary>
	private void LateUpdate()
	{
		TakeCareOfParametersUpdate ();
		UpdateTransformHistory ();
		UpdateGhosts ();
	}

	private void TakeCareOfParametersUpdate()
	{
		int iCurrentCount = m_oGhosts.Count;
		int iNewQuality = quality;
		if (iNewQuality > iCurrentCount) {
			CreateGhosts( iNewQuality - iCurrentCount);
		}
		else if (iNewQuality < iCurrentCount) {
			// Requests are clamped in DestroyGhosts; for example, dropping quality from 4 to 2
			// destroys the two ghosts at the front.
			DestroyGhosts( iCurrentCount - iNewQuality );
		}

		if (m_oGhosts.Count > 0) {
			MotionBlurGhost rFirstGhost = m_oGhosts[0];

			TakeCareOfMaterialUpdate( rFirstGhost );
			TakeCareOfMeshUpdate();

			if( m_bUpdateMeshUVRequested )
			{
				UpdateMeshUV();

				m_bUpdateMeshUVRequested = false;
			}
		}
	}

	private void TakeCareOfMaterialUpdate( MotionBlurGhost a_rFirstGhost )
	{
	}

	private void UpdateMeshUV()
	{
		foreach (MotionBlurGhost rGhost in m_oGhosts) {
			rGhost.UpdateMeshUV( m_rLastSetMeshToGhost );			
		}
	}

	public void RequestMeshUVUpdate()
	{
		m_bUpdateMeshUVRequested = true;
	}

	private void TakeCareOfMeshUpdate()
	{
		if (m_rMeshFilter.mesh != m_rLastSetMeshToGhost) {
			Debug.Log("Change Mesh");

			m_rLastSetMeshToGhost = m_rMeshFilter.mesh;

			foreach (MotionBlurGhost rGhost in m_oGhosts) {
				rGhost.SetMeshToGhost( m_rLastSetMeshToGhost );
			}
		}
	}

	/// <summary>
	/// MeshFilter is added before MotionBlurGhost because the ghost's Awake, which runs during
	/// AddComponent, caches the filter that SetMeshToGhost then writes to.
	/// </summary>
	private void CreateGhosts( int a_iNumberOfGhostToCreate )
	{
		// Refreshed here so that new ghosts and TakeCareOfMeshUpdate agree on the current mesh.
		m_rLastSetMeshToGhost = m_rMeshFilter.mesh;
		
		for (int i = 0; i < a_iNumberOfGhostToCreate; ++i) {
			GameObject rNewGhost = new GameObject(gameObject + "_Ghost");
			rNewGhost.transform.parent = m_rTransform;
			rNewGhost.transform.localScale = Vector3.one;

			Renderer rNewGhostRenderer = rNewGhost.AddComponent<MeshRenderer>();
			Material rGhostMaterial = null;
			// A new material is made only when the source has a main texture that is not cached
			// yet. With no main texture, rGhostMaterial stays null and the ghost has no material.
			if ( m_rRenderer.sharedMaterial.mainTexture && !Materials.TryGetValue( m_rRenderer.sharedMaterial.mainTexture.name,
				         out rGhostMaterial))
			{
				rGhostMaterial = new Material(Shader.Find("Custom/RGB+R_colored"));
				rGhostMaterial.mainTexture = m_rRenderer.sharedMaterial.mainTexture;
				rGhostMaterial.SetTexture("_AlphaTex", m_rRenderer.sharedMaterial.GetTexture("_AlphaTex"));
				rGhostMaterial.color = new Color(1,1,1,0.1f);
				Materials.Add(m_rRenderer.sharedMaterial.mainTexture.name, rGhostMaterial);
			}
			rNewGhostRenderer.sharedMaterial = rGhostMaterial;
			rNewGhostRenderer.enabled = true;

			MeshFilter rNewGhostMeshFilter = rNewGhost.AddComponent<MeshFilter>();
			MotionBlurGhost rMotionBlurGhost = rNewGhost.AddComponent<MotionBlurGhost>();
			rMotionBlurGhost.SetMeshToGhost( m_rLastSetMeshToGhost );

			m_oGhosts.Add( rMotionBlurGhost );
		}
	}

	private void DestroyGhosts( int a_iNumberOfGhostToDestroy )
	{
		// Ghosts are removed from the front; the remaining ones shift down to lower indices, which
		// changes their place in the trail.
		a_iNumberOfGhostToDestroy = Mathf.Clamp(a_iNumberOfGhostToDestroy, 0, m_oGhosts.Count);
		for (int i = 0; i < a_iNumberOfGhostToDestroy; ++i) {
			Destroy( m_oGhosts[i].gameObject );
		}

		m_oGhosts.RemoveRange( 0, a_iNumberOfGhostToDestroy );
	}

	private void UpdateTransformHistory()
	{
		Vector3 rMove = localVelocity * Time.deltaTime;

		// For example, localVelocity (0,-2,0) at deltaTime 0.02 moves each stored position down by
		// 0.04.
		if (rMove != Vector3.zero) {
			for( int i = 0; i < m_oTransformHistory.Count; ++ i ){
				m_oTransformHistory[i].position += rMove;
			}
		}

		TransformSave rTransformSave = null;
		if (m_oTransformHistoryPool.Count > 0) {
			rTransformSave = m_oTransformHistoryPool.Pop();
			rTransformSave.SaveFromTransform( m_rTransform );
		} else {
			rTransformSave = new TransformSave (m_rTransform);
		}
		m_oTransformHistory.Add( rTransformSave );

		TransformSave rSecondSave;
		// The oldest entry is dropped only while the second is also outside the window. For
		// example, at time 10 with duration 0.25 and entries at 9.70, 9.74 and 9.80, the loop
		// drops 9.70 and keeps 9.74 to bracket 9.75.
		float fMinimumTime = Time.time - persistenceDuration;
		while (m_oTransformHistory.Count > 2) {
			rSecondSave = m_oTransformHistory [1];
			if (rSecondSave.saveTime < fMinimumTime) {
				m_oTransformHistoryPool.Push( m_oTransformHistory[0] );
				m_oTransformHistory.RemoveAt (0);
			} else {
				break;
			}
		}
	}

	/// <summary>
	/// The percent is the ghost's time offset divided by persistenceDuration, so ghost 0 gets 0 and
	/// later ghosts get larger values.
	/// </summary>
	private void ApplyGhostFade( MotionBlurGhost a_rGhost, float a_fPercentFade )
	{
		a_rGhost.SetOpacity (MotionBlurInterpolate.Linear (0, 1, 1 - a_fPercentFade, 1) * opacity);
	}

	private MotionBlurInterpolate.EaseType GetFadeEaseType()
	{
		switch (fadeType) {
		case EFadeInType.Linear:
			return MotionBlurInterpolate.EaseType.Linear;
		case EFadeInType.Circular:
			return MotionBlurInterpolate.EaseType.EaseInCirc;
		case EFadeInType.Exponential:
			return MotionBlurInterpolate.EaseType.EaseInExpo;
		}

		return MotionBlurInterpolate.EaseType.EaseInCirc;
	}

	private void UpdateGhosts()
	{
		int iCurrentGhostIndex = 0;

		// Place new ghosts.
		if( m_rRenderer.enabled )
		{
			switch (movementMode) {
				case EMotionBlurMode.World:
					UpdateGhostWorldMode( ref iCurrentGhostIndex );
					break;
				case EMotionBlurMode.Local:
					UpdateGhostLocalMode( ref iCurrentGhostIndex );
					break;
			}
		}
		// Hide all ghosts that are not used.
		HideUnusedGhost( ref iCurrentGhostIndex );
	}

	private void HideUnusedGhost( ref int a_iCurrentGhostIndex )
	{
		int ghostsCount = m_oGhosts.Count;

		while (a_iCurrentGhostIndex < ghostsCount) {
			MotionBlurGhost rNewGhost = m_oGhosts [a_iCurrentGhostIndex];
			rNewGhost.Hide();

			++a_iCurrentGhostIndex;
		}
	}

	/// <summary>
	/// The begin snapshot is at the current time and the end snapshot is persistenceDuration
	/// earlier, so PlaceGhost's time span equals the duration. With 4 ghosts, each ghost i is
	/// placed at i/4 of the way toward the pushed end point.
	/// </summary>
	private void UpdateGhostLocalMode( ref int a_iCurrentGhostIndex)
	{
		if (_rTransformSaveBegin == null) {
			_rTransformSaveBegin = new TransformSave (m_rTransform);
		} else {
			_rTransformSaveBegin.SaveFromTransform( m_rTransform );
		}

		if (_rTransformSaveEnd == null) {
			_rTransformSaveEnd = new TransformSave (m_rTransform);
		} else {
			_rTransformSaveEnd.SaveFromTransform( m_rTransform );
		}

		_rTransformSaveEnd.position += persistenceDuration * localVelocity;
		_rTransformSaveEnd.saveTime -= persistenceDuration;

		PlaceGhost (_rTransformSaveBegin, _rTransformSaveEnd, ref a_iCurrentGhostIndex);
	}

	private void UpdateGhostWorldMode( ref int a_iCurrentGhostIndex )
	{
		float relativeInterval = persistenceDuration / quality;

		int iTransformHistoryCount = m_oTransformHistory.Count;
		float fTimeCount = 0;
		// Walks snapshot pairs from newest to oldest, adding up the time gaps until at least one
		// ghost interval has passed. The newer snapshot is passed first, so the interpolation runs
		// from newer toward older.
		for( int i = iTransformHistoryCount -2; i >= 0; -- i ){

			TransformSave rTransformSaveEnd = m_oTransformHistory[i+1];
			TransformSave rTransformSaveBegin = m_oTransformHistory[i];

			float fTimeEnd = rTransformSaveEnd.saveTime;
			float fTimeBegin = rTransformSaveBegin.saveTime;

			float fTimeDiff = fTimeEnd - fTimeBegin;
			if( fTimeCount + fTimeDiff >= relativeInterval ){
				fTimeCount = PlaceGhost(rTransformSaveEnd, rTransformSaveBegin, ref a_iCurrentGhostIndex);
			}else{
				fTimeCount += fTimeDiff;
			}
		}
	}

	/// <summary>
	/// Ghost k stands for the moment now - k * interval. Every remaining ghost whose moment is not
	/// older than the second snapshot is placed. For example, with interval 0.0625, now 10, k
	/// starting at 0 and an older snapshot at 9.9: 1 + floor(0.1 / 0.0625) = 2 ghosts, at 10 and
	/// 9.9375.
	/// </summary>
	private float PlaceGhost(TransformSave rTransformSaveBegin, TransformSave rTransformSaveEnd, ref int a_iCurrentGhostIndex)
	{
		float relativeInterval = persistenceDuration / quality;

		float fTimeEnd = rTransformSaveEnd.saveTime;
		float fTimeBegin = rTransformSaveBegin.saveTime;
		
		float fTimeDiff = fTimeBegin - fTimeEnd;

		float fRelativeStartTime = a_iCurrentGhostIndex * relativeInterval;
		float fCurrentTime = Time.time;
		float fCurrentTimeShifted = fCurrentTime - fRelativeStartTime;

		float fRemainingTime = fCurrentTimeShifted - fTimeEnd;
		int iGhostsToPlace = 1 + Mathf.FloorToInt (fRemainingTime / relativeInterval);
		// A negative remaining time yields 0 ghosts, and the count never exceeds the ghosts not
		// yet used.
		iGhostsToPlace = Mathf.Clamp (iGhostsToPlace, 0, m_oGhosts.Count - a_iCurrentGhostIndex);

		for (int j = 0; j < iGhostsToPlace; ++j) {
			fRelativeStartTime = a_iCurrentGhostIndex * relativeInterval;
			fCurrentTimeShifted = fCurrentTime - fRelativeStartTime;
			
			float fInterpolationParam = (fTimeBegin - fCurrentTimeShifted) / fTimeDiff;
			
			MotionBlurGhost rNewGhost = m_oGhosts [a_iCurrentGhostIndex];
			
			// A moment later than the first snapshot is pinned to it instead of extrapolating past
			// it.
			fInterpolationParam = Mathf.Max (fInterpolationParam, 0);
			TransformSave.LoadInterpolatedTransform (rNewGhost.transform,
			                                         rTransformSaveBegin, 
			                                         rTransformSaveEnd, 
			                                         fInterpolationParam);
			rNewGhost.transform.position += offset;
			ApplyGhostFade (rNewGhost, fRelativeStartTime / persistenceDuration);
			rNewGhost.Show ();

			++ a_iCurrentGhostIndex;
		}

		// Time between the older snapshot and the last moment considered; World mode carries it
		// into its gap accumulation.
		return fCurrentTimeShifted - fTimeEnd;
	}

	private void HideGhosts()
	{
		foreach (MotionBlurGhost rGhost in m_oGhosts) {
			rGhost.Hide();
		}
	}
    #endregion
}
