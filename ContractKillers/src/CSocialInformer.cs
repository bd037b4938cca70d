/*
 * A GPS item whose update, save, load and click overrides all do nothing.
 */
using com.zenmetor.shared;

public class CSocialInformer : CGPSItem
{
    public CSocialInformer()
    {
    }
    public override void Update(int deltaMs)
    {
    }

    public override void Save(XDictionary root)
    {
    }

    public override void OnClick()
    {
    }
    public override void Load(XDictionary root)
    {
    }
}
