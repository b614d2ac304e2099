using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level-selection art of one location: the bronze, silver and gold card backgrounds and the
/// screen background, loaded from Resources on first use and kept.
/// </summary>
public class LevelSelectionScreenTextures
{
	private string location;
	private Dictionary<LSSTextures, Texture2D> textures = new Dictionary<LSSTextures, Texture2D>();

	public LevelSelectionScreenTextures( string location )
	{
		this.location = location;
	}

	/// <summary>
	/// Loads "UI/levelselection/" + location + "/" + the enum name starting in lower case, for
	/// example "UI/levelselection/Nile Delta/cardGold". Null when there is no such texture.
	/// </summary>
	public Texture2D get( LSSTextures texture )
	{
		Texture2D result;

		if(textures.TryGetValue( texture, out result ) && result != null)
			return result;

		string path = pathOf( texture );
		result = Resources.Load<Texture2D>( path );

		if(result == null)
		{
			Debug.LogError( "[LevelSelectionScreenTextures] no texture at " + path );
			return null;
		}

		textures[ texture ] = result;
		return result;
	}

	private string pathOf( LSSTextures texture )
	{
		string name = texture.ToString();
		return "UI/levelselection/" + location + "/" + char.ToLowerInvariant( name[ 0 ] ) + name.Substring( 1 );
	}
}
