/*
 * Loads assets through the base ReadAsset with a do-nothing disposal callback, so the manager
 * records none of the disposable objects it creates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System;

namespace Support
{
  internal sealed class ContentLoader : ContentManager
  {
    public ContentLoader(IServiceProvider serviceProvider)
      : base(serviceProvider)
    {
    }

    public override T Load<T>(String assetName)
    {
      return base.ReadAsset<T>(assetName, RecordDisposable);
    }

    private void RecordDisposable(IDisposable disposable)
    {
    }
  }
}
