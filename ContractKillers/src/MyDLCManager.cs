/*
 * Maps the store offer ids of two durable content packages to their package file names for the DLC
 * framework. The entry at position i of the Guid array belongs to the RecordPackageLocation with
 * value i. A lookup returns that enum's name plus ".zip", so the second Guid gives "DurableB.zip".
 * An id that is not in the array throws ArgumentOutOfRangeException, and the array order must stay
 * in step with the enum.
 */
using System;
using DLCFramework;

using com.zenmetor.shared;
using DorreVan;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using System.Windows;


public class MyDLCManager : DLCManager
{
    public enum RecordPackageLocation
    {
        Invalid = -1,
        DurableA,
        DurableB,
        Count
    };
    
    // internal index-offerId maps
    public readonly static Guid[] MapRecordPackageLocationToOfferId =
    {
        new Guid("{00000002-0000-4000-8000-00004d5313bb}"),  // RecordPackageLocation.DurableA
        new Guid("{00000004-0000-4000-8000-00004d5313bb}"),  // RecordPackageLocation.DurableB
    };

    public const int AssetIdBasicMoney = 2000;
    public const int AssetIdAdvMoney = 1000;
    
	public MyDLCManager(Game game) : base(game) {}

    public override string GetPackageFileNameForOfferId(Guid offer_id)
    {
        for (int i = 0; i < MapRecordPackageLocationToOfferId.Length; ++i)
        {
            if (MapRecordPackageLocationToOfferId[i].CompareTo(offer_id) == 0)
            {
                return ((RecordPackageLocation)i).ToString() + ".zip";
            }
        }

        throw new ArgumentOutOfRangeException();
    }
    
    protected override void EnterDLCUI()
    {
        base.EnterDLCUI();
    }

    protected override void ExitDLCUI()
    {
        base.ExitDLCUI();
    }
}
