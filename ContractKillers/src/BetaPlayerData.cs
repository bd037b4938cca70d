/*
 * Implements the Serializable contract with empty members, so it writes, reads and resets nothing.
 */
using System;
using com.zenmetor.shared;

public class BetaPlayerData : Serializable
{
	public BetaPlayerData()
	{
	}

	public void Dispose()
	{
	}

	public override void Serialize(DataOutputStream dos)
	{
	}
		
	public override void DeSerialize(JDataInputStream jdis)
	{  	
	}
		
	public void reset() 
	{
	}
}
