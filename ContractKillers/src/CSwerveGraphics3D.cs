/*
 * Wraps the Graphics3D instance obtained in Init and tracks which render surface or Image2D is
 * bound, so ReleaseTarget can undo the bind. Binding to a surface records the surface ICGraphics
 * currently targets. Releasing a surface rebinds Graphics3D to that saved surface, while releasing
 * an image only releases the target. clear acts only while something is bound, and most other
 * methods pass straight through to Graphics3D.
 */
using System;
using com.zenmetor.shared;
using com.zenmetor.m3g;
using com.zenmetor.swerve;

public class CSwerveGraphics3D
{
  public Graphics3D m_pIGraphics3D;

  protected ICRenderSurface m_pRenderSurface;
  /// <summary>
  /// Surface that was the ICGraphics target when a surface was bound; ReleaseTarget binds it again.
  /// </summary>
  protected ICRenderSurface m_pRenderSurfaceToRestore;
  protected Image2D m_pIImage;
 
  protected CRectangle m_clip;

  public CSwerveGraphics3D()
  {
    m_pIGraphics3D = null;
    m_pIImage = null;
    m_pRenderSurface = null;
    m_pRenderSurfaceToRestore = null;
    Init();
  }

  public void Dispose()
  {
    Free();
  }

  public bool Init()
  {
    m_pIGraphics3D = Graphics3D.getInstance();
    return true;
  }

  /// <summary>
  /// Releases any bound target and drops the Graphics3D reference, so the forwarding methods need
  /// Init to run again before further use.
  /// </summary>
  public void Free()
  {
    if (m_pIGraphics3D != null)
    {
      m_pIGraphics3D.releaseTarget();
    }
    m_pIGraphics3D = null;
  }

  public void BindTarget(ICRenderSurface surface, CRectangle clip)
  {
    m_pRenderSurfaceToRestore = ICGraphics.GetInstance().GetTargetSurface();
    m_pRenderSurface = surface;

    UInt32 width, height;

    surface.GetWidthAndHeight(out width, out height);

    m_clip = clip;
    m_pIGraphics3D.bindTarget(surface.GetBindTarget());
  }

  public void BindTarget(ICRenderSurface surface, CRectangle clip, bool depthbuffer, int hints)
  {
    m_pRenderSurfaceToRestore = ICGraphics.GetInstance().GetTargetSurface();
    m_pRenderSurface = surface;

    UInt32 width, height;

    surface.GetWidthAndHeight(out width, out height);

    m_clip = clip;

    m_pIGraphics3D.bindTarget(surface.GetBindTarget(),
      depthbuffer,
      hints);
  }

  
  /// <summary>
  /// Image binds record no surface to restore, so a later ReleaseTarget takes the image branch only
  /// while no surface bind is pending.
  /// </summary>
  public void BindTarget(ref Image2D image, bool depthbuffer, int hints)
  {
    m_pIGraphics3D.bindTarget(image,
      depthbuffer,
      hints);

    m_pIImage = image;
  }

  /// <summary>
  /// A surface bind takes priority: the current target is released and the saved surface is bound
  /// again, with m_pIImage left as it was. An image target is released only when no surface is
  /// bound, and with nothing bound the call does nothing.
  /// </summary>
  public void ReleaseTarget()
  {
    if (m_pRenderSurface != null)
    {
      m_pRenderSurface = null;

      m_pIGraphics3D.releaseTarget();
      m_pIGraphics3D.bindTarget(m_pRenderSurfaceToRestore.GetBindTarget());
      m_pRenderSurfaceToRestore = null;

    }
    else
    {
      if (m_pIImage != null)
      {
        m_pIGraphics3D.releaseTarget();
        m_pIImage = null;
      }
    }
  }

  /// <summary>
  /// The hash follows the wrapped Graphics3D object, or is 0 after Free.
  /// </summary>
  public int hashCode()
  {
    int result = 0;

    if (m_pIGraphics3D != null)
    {
      result = m_pIGraphics3D.GetHashCode();
    }

    return result;
  }

  /// <summary>
  /// Returns the instance held by CSwerve rather than creating one.
  /// </summary>
  public static CSwerveGraphics3D GetInstance()
  {
    CSwerveGraphics3D instance = CSwerve.GetInstance().m_swerveGraphics3D;
    return instance;
  }

  public float getDepthRangeNear()
  {
    return m_pIGraphics3D.getDepthRangeNear();
  }

	public float getDepthRangeFar()
  {
    return m_pIGraphics3D.getDepthRangeFar();
  }

  public bool isDepthBufferEnabled()
  {
    return m_pIGraphics3D.isDepthBufferEnabled();
  }

  public int getHints()
  {
    return m_pIGraphics3D.getHints();
  }

  public int getLightCount()
  {
    return m_pIGraphics3D.getLightCount();
  }

  public void setViewport(int x,int y,int width,int height)
  {
    m_pIGraphics3D.setViewport(x, y, width, height);
  }

	public void setDepthRange(float Near, float Far)
  {
    m_pIGraphics3D.setDepthRange(Near, Far);
  }

	public void clear(Background background)
  {
		//
		// The screen is always cleared when a target is bound, otherwise
		// artifacts start appearing on the screen pretty quickly
		//
      if ((m_pRenderSurface != null) || (m_pIImage != null))
		  {
		    m_pIGraphics3D.clear(background);
		  }
  }

	public void render(VertexBuffer vertices, IndexBuffer triangles, Appearance appearance, Transform transform, int scope)
  {
    m_pIGraphics3D.render(vertices, triangles, appearance, transform, scope);

  }

	public void render(Node node, Transform transform)
  {
    m_pIGraphics3D.render(node, transform);

  }

	public void render(World world)
  {
    m_pIGraphics3D.render(world);
  }

  Camera getCamera(Transform transform)
  {

    Camera t = m_pIGraphics3D.getCamera(transform);
    return t;

  }

  public void setCamera(Camera camera, Transform transform)
  {
    m_pIGraphics3D.setCamera(camera, transform);
  }

  public void setLight(int index, Light light, Transform transform)
  {
      m_pIGraphics3D.setLight(index, light, transform);
  }

  public Light getLight(int index, Transform transform)
  {
     Light t = m_pIGraphics3D.getLight(index, transform);
    return t;

  }

  public int addLight(Light light, Transform transform)
  {
     int t = m_pIGraphics3D.addLight(light, transform); 
     return t;
  }

  public void resetLights()
  {
    m_pIGraphics3D.resetLights();
  }

  public int getCapability(int capability)
  {
    return 0;
  }
}
