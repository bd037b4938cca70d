using com.zenmetor.m3g;

/// <summary>
/// A scene object made by an IGameObjectCreator from its config node (e.g. an explosive barrel):
/// placed at a dummy of the level, picked and damaged by shots, ticked with the scene.
/// </summary>
public abstract class IGameObject
{
    public abstract void Dispose();

    /// <summary>
    /// Adds the object's model to the scene.
    /// </summary>
    public abstract void Bind();

    /// <summary>
    /// Moves the object to the world position of the given group.
    /// </summary>
    public abstract void SetToPos(Group group);

    /// <summary>
    /// False once the object no longer takes part in the game (e.g. it was destroyed).
    /// </summary>
    public abstract bool CanBeHandled();

    public abstract void ReceivedDamage(int damage, int delayTimeMS);

    public abstract XString GetName();

    public abstract vec3 GetWorldPosition();

    /// <summary>
    /// True when the screen point (x, y) hits the object through the camera nearer than
    /// obstacleDistance.
    /// </summary>
    public abstract bool Pick(float x, float y, float obstacleDistance, Camera camera);

    public abstract void Tick(int timeMS);
}
