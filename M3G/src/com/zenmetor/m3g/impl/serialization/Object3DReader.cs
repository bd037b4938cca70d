/*
 * Registers a content reader for Object3D that cannot produce one: every Read call throws
 * NotSupportedException, whatever the input or existingInstance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System;

namespace com.zenmetor.m3g.impl.serialization
{
    internal sealed class Object3DReader : ContentTypeReader<Object3D>
    {
        protected override Object3D Read(ContentReader input, Object3D existingInstance)
        {
            throw new NotSupportedException();
        }
    }
}
