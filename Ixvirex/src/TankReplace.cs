/*
 * Gives a tank object one component through which its model is built and restyled, handing each
 * request to a TankReplacer created in Awake; calls made before Awake has run find no replacer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TankReplace : MonoBehaviour
{
	/// <summary>
	/// Not saved with the object, so code must assign it before ReplacePartMaterial is used.
	/// </summary>
	[NonSerialized]
	public Tank TankBehaviour;
	private TankReplacer mReplacer;

	void Awake()
	{
		mReplacer = new TankReplacer( this );
	}

	public GameObject	ReplacePart( TankInfo3 tank_info, bool game )
	{
		// Returns at once; the parts are replaced over later frames by a coroutine that runs on
		// this component.
		StartCoroutine( mReplacer.ReplaceParts( this, tank_info, game ) );
		return gameObject;
	}

	public GameObject ReplaceToDefault()
	{
		mReplacer.ReplaceToDefault( this );
		return gameObject;
	}

	public GameObject CreateLobbyTank( string tid, string skin, string paint, string decal, string tontex )
	{
		StartCoroutine( mReplacer.CreateLobbyTank( this, tid, skin, paint, decal, tontex ) );
		return gameObject;
	}

	/// <summary>
	/// Yields on the replacer's coroutine, so a caller that yields on this method resumes only once
	/// the tactic tank is built.
	/// </summary>
	public IEnumerator CreateTacticTank( string tid, string skin, string paint, string decal, string tontex )
	{
		yield return StartCoroutine( mReplacer.CreateTacticTank( this, tid, skin, paint, decal, tontex ) );
	}

	public void ChangePaintAndSkin( string paint, string skin )
	{
		StartCoroutine( mReplacer.ChangePaintAndSkin( this, paint, skin ) );
	}

	public void ChangeDecal( string decal )
	{
		StartCoroutine( mReplacer.ChangeDecal( this, decal ) );
	}

    public void ChangeTonTex(string tontex)
    {
        StartCoroutine(mReplacer.ChangeTonTex(this, tontex));
    }

	public GameObject	ReplacePart( string body, string turret, string gun, string sub, string paint, string skin, string decal, bool game )
	{
		return gameObject;
	}

	/// <summary>
	/// The tank is one model with one material, so the textures given for any part cover the whole
	/// tank and the last call wins.
	/// </summary>
	public void ReplacePartMaterial( TankEquipmentType part, Texture main, Texture normal, Texture skin )
	{
		mReplacer.ReplaceMaterial( TankBehaviour.TankParts, main, normal, skin );
	}

	public void EnableSmoke( bool enabled )
	{
		mReplacer.EnableSmoke( enabled );
	}

	public void EnableTrackTrail( bool enabled )
	{
		mReplacer.EnableTrackTrail( enabled );
	}

	public void AddRequiredComponents()
	{
		mReplacer.AddRequiredComponentsForGame( this );
	}

	void OnDestroy()
	{
		// Coroutines started through this component stop when it is destroyed.
		StopAllCoroutines();
	}
}
