/*
 * A stateless factory that builds a CExplosiveObject from each XML node; Clone returns a fresh
 * creator.
 */
using com.zenmetor.shared;

public class CExplosiveObjectCreator : IGameObjectCreator
{
    public CExplosiveObjectCreator()
    {
    }
    
    public IGameObject Create(XDictionary node)
    {
        return new CExplosiveObject(node);
    }

    public IGameObjectCreator Clone()
    {
        return new CExplosiveObjectCreator();
    }
};
