/*
 * Wraps a loaded M3G World to hide culling groups the camera cannot see and to draw short-lived
 * hit effects. With USE_NEW_FRUSTUM_PRECALC set, precalcVisibility runs the frustum test once for
 * every whole camera angle from -45 to 45 and stores the results, and update then only looks up
 * the row for the current angle. Otherwise the constructor builds culling spheres and update tests
 * them live each frame. shot and blast queue effect instances at a world position, and
 * paintHitEffects advances, renders and expires them using the models and durations that
 * loadHitEffects fills.
 */
using System;
using com.zenmetor.m3g;
namespace ContractKillers
{
	public class DGWorld
	{
	//-------------------------------------------------------------
	// call backs
	//-------------------------------------------------------------
		
		// to collect culling sphere nodes from tree
		public static void enumCullNodes(com.zenmetor.m3g.Node node, ref com.zenmetor.shared.CVector<com.zenmetor.m3g.Object3D> objects)
		{
			Group g = new Group();
			Group group = (Group)node;
	
			if ( group != null ) {
				// Only the direct children of the given node are examined here.
				for ( int ichild = 0; ichild < group.getChildCount(); ichild++ ) {
					com.zenmetor.m3g.Node	child = group.getChild(ichild);
					if ( child != null ) {
						// cull starts at -1, so a child is added only when the lookup sets a
						// positive value for it.
						int	cull = -1;
						App.DGH().getUserParameter(child, "cull", ref cull);
						if ( cull > 0 ) {
							objects.AddElement( child );
						}
					}
				}
			}
		}

		//-------------------------------------------------------------
		private Boolean m_needToShotdownIntro;
	private World m_world = new World();
		/// <summary>
		/// Used only on the live-test path; the constructor fills it and update walks it.
		/// </summary>
		private com.zenmetor.shared.CVector<FrustumCulling.CullSphere>	m_cull_list = new com.zenmetor.shared.CVector<FrustumCulling.CullSphere>();	// group of tree branches that can be hidden from frustum
			
		private RayIntersection m_tmpRayIntersection = new RayIntersection();
		private float[] m_tmpRayData = new float[6];
		
		private enum  EGroundHitEffectType
		{
			GROUND_HIT_EFFECT_GROUND,
			GROUND_HIT_EFFECT_DUST,
			GROUND_HIT_EFFECT_WATER,
			GROUND_HIT_EFFECT_BLAST,
			GROUND_HIT_EFFECT_COUNT
		}
		
		/// <summary>
		/// Indexed by EGroundHitEffectType; GROUND_HIT_EFFECT_COUNT gives both arrays one slot per
		/// effect kind.
		/// </summary>
		private Node[]	m_effectsModels   = new Node[(int)EGroundHitEffectType.GROUND_HIT_EFFECT_COUNT];
		private int[]	m_effectsDurations = new int[(int)EGroundHitEffectType.GROUND_HIT_EFFECT_COUNT];
		
		/// <summary>
		/// One queued effect: which model slot to play, how many milliseconds it has run, and where
		/// to place it.
		/// </summary>
		private class EffectInstance
		{
			public int	   type;
			public int	   animTime;
			public Transform transform = new Transform();
		};

		private com.zenmetor.shared.CVector<EffectInstance>	m_effects = new com.zenmetor.shared.CVector<EffectInstance>();
		
		internal static int			MAX_CAM_ANGLE					= 45;
		/// <summary>
		/// One slot per whole degree from -45 to 45 inclusive, 91 in all.
		/// </summary>
		internal static int			CAM_ANGLES_COUNT				= MAX_CAM_ANGLE + MAX_CAM_ANGLE + 1;
		
		internal static bool			USE_NEW_FRUSTUM_PRECALC			= true;
		
		/// <summary>
		/// Flat table of CAM_ANGLES_COUNT rows, each m_cullingObjectsCount entries long; the entry
		/// for angle a and object o sits at (a + 45) * count + o.
		/// </summary>
		private bool[]				m_visibilityArray				= null;
		/// <summary>
		/// Holds the groups whose rendering update toggles, in the same order as each table row.
		/// </summary>
		private Group[]				m_cullingObjects				= null;
		private int					m_cullingObjectsCount;
		
		
		
		//-------------------------------------------------------------
		public DGWorld( World wrld, String mapFileResId )
		{
			m_world					= wrld;
			m_needToShotdownIntro	= false;
			m_visibilityArray = null;
			m_cullingObjects = null;
			m_cullingObjectsCount = 0;
			m_tmpRayIntersection = new RayIntersection();

			// Only the live-test path needs these spheres; the precalculated path builds its own
			// in precalcVisibility.
			if ( !USE_NEW_FRUSTUM_PRECALC )
			{
				// for billboards
				com.zenmetor.shared.CVector<com.zenmetor.m3g.Object3D> objs = new com.zenmetor.shared.CVector<com.zenmetor.m3g.Object3D>();
				App.DGH().enumSceneTree(wrld, ref objs, enumCullNodes);
			
				// for rendering optimization
				for ( int i = 0; i < objs.Size(); i++ ) {
					Group group = (Group)objs.ElementAt(i);
					if ( group != null ) {
						// node with group of polygons to hide
						FrustumCulling.CullSphere culling_sphere = new FrustumCulling.CullSphere((Group)group, 1.0f);
						m_cull_list.AddElement(culling_sphere);
					}
				}
			}
		} //DGWorld


		public void  Dispose()
		{
			m_cullingObjects = null;
			m_visibilityArray = null;
		} //Dispose


		//-------------------------------------------------------------
		public void update()
		{
			int N_hidden = 0;

			// hide and show some objects from list, based on visibility
			ICStdUtil.GetUpTimeMS();
			
			if ( !USE_NEW_FRUSTUM_PRECALC ) {
			
				// careful - need to update camera culler planes before use it
				FrustumCulling culler = App.DGH().getCSwerveGame().m_pCamera.GetFrustumCuller();
				
				for ( int i = 0; i < m_cull_list.Size(); i++)
				{
					Group group = m_cull_list.ElementAt(i).GetGroup();
				
					bool visible = culler.CheckVisibility( m_cull_list.ElementAt(i) );
					// Rendering is switched on or off for the whole group at once.
					group.setRenderingEnable(visible);
					// DEBUG INFO
					if ( !visible )
						N_hidden++;
				}
			}
			else	// USE_NEW_FRUSTUM_PRECALC IS TRUE
			{
				// The angle is truncated to a whole degree and shifted by 45 to give a row number,
				// so it must stay within -45..45 or the index leaves the table. Example: angle
				// -10.7 gives -10, row 35, and with 4 objects arrayIdx starts at 140 and reads
				// entries 140 to 143.
				int cam_orient = MAX_CAM_ANGLE + (int)App.DGH().getCSwerveGame().m_pCamera.getOrientationAngle();
				
				int arrayIdx	= cam_orient * m_cullingObjectsCount;

				for (int i = 0; i < m_cullingObjectsCount; i++)
				{
					// A group is drawn only when the table marks it visible and
					// CDH_Cheats.CHEAT_SHOW_TREES is set.
					bool visibility = m_visibilityArray[arrayIdx] && CDH_Cheats.CHEAT_SHOW_TREES;
					m_cullingObjects[i].setRenderingEnable(visibility);
					if ( !visibility )
						N_hidden++;
					arrayIdx++;
				}
			}  
		} //update
		
		//-------------------------------------------------------------------------
		public void  precalcVisibility()
		{
			// On the live path nothing is precomputed, and m_visibilityArray stays as it was.
			if ( !USE_NEW_FRUSTUM_PRECALC )
				return;

			m_cullingObjects = null;
			m_visibilityArray = null;

			// enumerate node that can be processed by culling
			com.zenmetor.shared.CVector<com.zenmetor.m3g.Object3D> objs = new com.zenmetor.shared.CVector<com.zenmetor.m3g.Object3D>();
			App.DGH().enumSceneTree(m_world, ref objs, enumCullNodes);
			
			m_cullingObjectsCount	= objs.Size();
			m_cullingObjects		= new Group[m_cullingObjectsCount];
			// Example: 4 culling groups give 4 * 91 = 364 entries.
			m_visibilityArray		= new bool[m_cullingObjectsCount * CAM_ANGLES_COUNT];

			
			// create culling sphere list
			com.zenmetor.shared.CVector<FrustumCulling.CullSphere> cullingList = new com.zenmetor.shared.CVector<FrustumCulling.CullSphere>();
			
			Group null_group = m_cullingObjectsCount > 0 ? m_cullingObjects[0] : null;
			
			for ( int i = 0; i < objs.Size(); i++)
			{
				Group group = (Group)objs.ElementAt(i);
				m_cullingObjects[i] = group;

				// node with group of polygons to hide
				FrustumCulling.CullSphere culling_sphere = new FrustumCulling.CullSphere((Group)group, 1.0f);
				cullingList.AddElement(culling_sphere);
			}
			
			
			DGCamera		dgCamera = App.DGH().getCSwerveGame().m_pCamera;
			FrustumCulling  culler   = dgCamera.GetFrustumCuller();
			// Each whole angle is set on the camera before its row is filled, so the culler tests
			// against that orientation; row cam_angle belongs to camera angle cam_angle - 45.
			for ( int cam_angle = 0; cam_angle < CAM_ANGLES_COUNT; cam_angle++)
			{
				dgCamera.setOrientationByAngle(cam_angle - MAX_CAM_ANGLE);
				// вычисляем видимость всех объектов для данного угла камеры
				for ( int obj = 0; obj < m_cullingObjectsCount; obj++  )
				{ 
					bool visibility = culler.CheckVisibility( cullingList.ElementAt(obj) );
				
					m_visibilityArray[obj + cam_angle * m_cullingObjectsCount] = visibility;
				}
			}
			// restore camera position
			dgCamera.setOrientationByAngle(0); 
		} //precalcVisibility


		//-------------------------------------------------------------
		public void  shot( int screen_x, int screen_y )
		{
			// default scene camera... ok
			Camera cam = m_world.getActiveCamera();
			// from M3GExampleRayPick by Nokia
			Boolean picked = m_world.pick(-1,
									( (float) screen_x ) / ((float) WindowApp.Width()),
									( (float) screen_y ) / ((float) WindowApp.Height()),
									cam,
									m_tmpRayIntersection);
			// pick takes the point as fractions of the viewport, e.g. screen_x 120 on a 240-wide
			// window is 0.5; with no hit nothing is queued.
			if ( !picked )
				return;
			
			// Distance along the pick ray, measured in lengths of the direction vector that getRay
			// returns.
			float rayParam = m_tmpRayIntersection.getDistance();
			if ( rayParam == 0 )
				return;
			
			// getRay fills the ray origin into entries 0..2 and its direction into 3..5; the hit
			// point is origin plus distance times direction.
			m_tmpRayIntersection.getRay(m_tmpRayData);
			Transform tr = SwerveHelper.NewTransform();
			tr.setIdentity();
			tr.postTranslate( m_tmpRayData[0] + rayParam * m_tmpRayData[3],
			                  m_tmpRayData[1] + rayParam * m_tmpRayData[4],
			                  m_tmpRayData[2] + rayParam * m_tmpRayData[5]);
			float ang1 = MathLib.ArcTan(-m_tmpRayData[3],-m_tmpRayData[4]);

			// roll the effect around the vertical axis by the ray direction
			tr.postRotate(-ang1, 0, 0, 1);
			
			Node parnt = m_tmpRayIntersection.getIntersected().getParent();
			parnt.getUserID();
			int surfaceType  = -1;
			App.DGH().getUserParameter(parnt, "surfaceType", ref surfaceType);

			surfaceType = (int)EGroundHitEffectType.GROUND_HIT_EFFECT_DUST;
			EffectInstance effect = new EffectInstance();
			effect.type			= surfaceType;
			effect.transform	= tr;
			effect.animTime		= 0;
			
			// The effect starts at animTime 0 and is advanced only by paintHitEffects.
			m_effects.AddElement(effect);
		} //shot

		//-------------------------------------------------------------
		public void  blast( float x, float y, float z, float nx, float ny, float nz )
		{
			com.zenmetor.m3g.Transform tr = SwerveHelper.NewTransform();
			tr.setIdentity();

			Angles angles = new Angles( new vec3( nx, ny, nz), new vec3(ny, nz, nx));

			Quaternion q;
			q = default(Quaternion);
			q = angles.ToQuaternion(ref q);

			// The translation is applied before the rotation, so the effect is rotated about its
			// own origin and then placed at (x, y, z).
			tr.postTranslate(x, y, z);

			tr.postRotate( q.w, q.x, q.y, q.z );

			EffectInstance effect = new EffectInstance();
			effect.type			= (int)EGroundHitEffectType.GROUND_HIT_EFFECT_BLAST;
			effect.transform	= tr;
			effect.animTime		= 0;
			
			m_effects.AddElement(effect);

		} //blast

		//-------------------------------------------------------------
		public void  paintHitEffects( ref Graphics3D g )
		{
			// Walks the list from the end so removing the current element does not shift the ones
			// still to visit.
			for ( int idx = m_effects.Size()-1; idx >= 0; idx-- )
			{
				EffectInstance	effect = m_effects.ElementAt(idx);
				// Each call adds one frame's delta, so effects play at real speed only when this
				// runs once per frame.
				effect.animTime += WindowApp.DeltaTimeMS();
			
				// Example: dust lasts 600 ms; at 30 ms per frame it renders for 19 calls and is
				// removed on the 20th, when animTime reaches 600.
				if ( effect.animTime >= m_effectsDurations[effect.type] )
				{
					m_effects.RemoveElementAt(idx);
					continue;
				}
			
			
				// All instances of a type share one model node, so it is re-animated to each
				// instance's time right before that instance is rendered.
				Node mdl		 = m_effectsModels[effect.type];
				mdl.animate(effect.animTime);			
			
				g.render(mdl, effect.transform);
			}
		} //paintHitEffects

		//-------------------------------------------------------------
		private void  loadHitEffects()
		{
			// Each effect comes from its own world resource, and only one named node from each is
			// kept as the model.
			World wrldGround = (World)App.LoadObject3D("BIN_M3G_HIT_EFFECT_GROUND");
			World wrldDust   = (World)App.LoadObject3D("BIN_M3G_HIT_EFFECT_DUST");
			World wrldWater  = (World)App.LoadObject3D("BIN_M3G_HIT_EFFECT_WATER");
			World wrldBlast  = (World)App.LoadObject3D("BIN_M3G_HIT_EFFECT_BLAST");

			m_effectsModels[(int)EGroundHitEffectType.GROUND_HIT_EFFECT_GROUND]	= (Node)wrldGround.find(SwerveHelper.Id("rootTransform"));
			m_effectsModels[(int)EGroundHitEffectType.GROUND_HIT_EFFECT_DUST]		= (Node)wrldDust.find(SwerveHelper.Id("dummy_dustTransform"));
			m_effectsModels[(int)EGroundHitEffectType.GROUND_HIT_EFFECT_WATER]	= (Node)wrldWater.find(SwerveHelper.Id("rootTransform"));
			m_effectsModels[(int)EGroundHitEffectType.GROUND_HIT_EFFECT_BLAST]	= (Node)wrldBlast.find(SwerveHelper.Id("dummy_blastTransform"));

			// Durations are milliseconds, compared against animTime in paintHitEffects.
			m_effectsDurations[(int)EGroundHitEffectType.GROUND_HIT_EFFECT_GROUND]	= 1667;
			m_effectsDurations[(int)EGroundHitEffectType.GROUND_HIT_EFFECT_DUST]	= 600;
			m_effectsDurations[(int)EGroundHitEffectType.GROUND_HIT_EFFECT_WATER]	= 1667;
			m_effectsDurations[(int)EGroundHitEffectType.GROUND_HIT_EFFECT_BLAST]	= 1333;
			
		} //loadHitEffects

	} //Class DGWorld



} // Namespace ContractKillers
