/*
 * A transparent window that renders its World in the 3D paint pass. The constructor replaces the
 * default World with the one supplied.
 */
using com.zenmetor.m3g;

public class ViewWindow : WindowTransparent {
	
	public ViewWindow(ref World world) {
		m_world = world;
		SetFlags(FLAG_PAINT_3D); 
	} 
	
	public override void Dispose() { 
		m_world = null;
        base.Dispose(); 
    } 
	
	
	public override void Paint3D(ref Graphics3D g3d) {
	    // Dispose sets the world to null, so painting after disposal draws nothing.
	    if (m_world != null) {
		    g3d.render(m_world);
	   }
	}
	
	// Members
	protected World m_world = new World();
};
