/*
 * Declares a creator contract: Clone returns another IGameObjectCreator, and Create builds an
 * IGameObject from an XDictionary node.
 */
using Microsoft.Xna.Framework.Graphics; 

/// <summary> Interface for game object creators </summary>

#region IGameObjectCreator

//-----------------------------------------------------------------
public interface IGameObjectCreator
{
    IGameObjectCreator Clone();
    IGameObject Create(XDictionary node);
};
//-----------------------------------------------------------------

#endregion
