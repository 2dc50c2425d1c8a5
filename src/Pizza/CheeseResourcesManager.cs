/*
 * Loads the configured cheese asset bundles, collects every PizzaCheeseResourcesData asset from
 * them and packs each texture kind into its own Texture2DArray, with one slice per cheese entry.
 * Initialize is asynchronous: data loading and array building run only in the callback, after the
 * bundle load finishes. The position of an entry in the collection is its slice index in every
 * array, and GetCheeseTypeMaterialIndex returns that index. Deinitialize undoes all of this: it
 * destroys the arrays, releases the bundle references taken at load and clears the lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
#pragma warning disable CS0618



namespace Pizza
{
	public class CheeseResourcesManager : Initialization.IInitializable
	{
		public Texture2DArray AlbedoTextureStage0Array { get; private set; }
		public Texture2DArray AlbedoTextureStage1Array { get; private set; }
		public Texture2DArray AlbedoTextureStage2Array { get; private set; }
		public Texture2DArray AlbedoTextureStage3Array { get; private set; }
		public Texture2DArray NormalTexture2DArray { get; private set; }
		public Texture2DArray MetallicSmoothnessTexture2DArray { get; private set; }
		public Texture2DArray AmbientOcclusionTexture2DArray { get; private set; }
		/// <summary>
		/// Holds its own copy of the configured bundle names, so Deinitialize releases the same
		/// names that were loaded; it stays null until Initialize runs, so Deinitialize expects
		/// Initialize to have been called first.
		/// </summary>
		private List<string> LoadedAssetBundleNames { get; set; }
		public bool Initialized { get; private set; }

		/// <summary>
		/// List order defines the texture array slice order; entry i lands in slice i of every
		/// array.
		/// </summary>
		private List<PizzaCheeseResourcesData> PizzaCheeseResourcesDataCollection = new List<PizzaCheeseResourcesData>();
		
		public void Initialize( Action finishedCallback )
		{
			LoadCheeseResourcesAssetBundles( () =>
			{
				// Any failure here, including an empty collection, is only logged; Initialized is
				// still set and the callback still fires, so waiting callers are not blocked, but
				// some or all arrays may then be null.
				try
				{
					LoadCheeseResourcesData();
					CreateTexturesArrays();
				}
				catch ( Exception exception )
				{
					Debug.LogError( "Failed to create pizza cheese resources.\n" + exception.Message + "\n" + exception.StackTrace );
				}
				
				Initialized = true;
				finishedCallback?.Invoke();
			} );
		}

		public void Deinitialize()
		{
			GameObject.Destroy( this.AlbedoTextureStage0Array );
			GameObject.Destroy( this.AlbedoTextureStage1Array );
			GameObject.Destroy( this.AlbedoTextureStage2Array );
			GameObject.Destroy( this.AlbedoTextureStage3Array );
			
			GameObject.Destroy( this.NormalTexture2DArray );
			GameObject.Destroy( this.MetallicSmoothnessTexture2DArray );
			GameObject.Destroy( this.AmbientOcclusionTexture2DArray );
			// Balances the load made in LoadCheeseResourcesAssetBundles by using the same name
			// list.
			Game.AssetBundles.DecreaseAssetBundlesReferenceCount( LoadedAssetBundleNames );
			PizzaCheeseResourcesDataCollection.Clear();
			LoadedAssetBundleNames.Clear();
			Initialized = false;
		}
		
		/// <summary>
		/// Linear search that returns the slice index for a cheese type, or -1 if none matches;
		/// with duplicate types the first one wins. Example: for entries [A, B, C], asking for C
		/// returns 2.
		/// </summary>
		public int GetCheeseTypeMaterialIndex( CheeseType cheeseType )
		{
			for ( int i = 0; i < PizzaCheeseResourcesDataCollection.Count; ++i )
			{
				if ( PizzaCheeseResourcesDataCollection[ i ].CheeseType == cheeseType )
				{
					return i;
				}
			}
			
			return -1;
		}
		
		private void LoadCheeseResourcesAssetBundles( Action finishedCallback )
		{
			LoadedAssetBundleNames = new List<string>( Game.Configurations.Pizza.CheeseResources.CheeseResourcesAssetBundleNames );
			Game.AssetBundles.LoadAssetBundles( LoadedAssetBundleNames, finishedCallback );
		}

		private void LoadCheeseResourcesData()
		{
			// Clearing first keeps a repeated Initialize from appending the same assets twice and
			// shifting slice indices.
			PizzaCheeseResourcesDataCollection.Clear();

			// Reads the configuration list again rather than LoadedAssetBundleNames; the slice
			// order follows the bundle order, then the order in which LoadAllAssets returns assets
			// within each bundle.
			foreach ( string assetBundleName in Game.Configurations.Pizza.CheeseResources.CheeseResourcesAssetBundleNames )
			{
				PizzaCheeseResourcesDataCollection.AddRange( Game.AssetBundles.LoadAllAssets<PizzaCheeseResourcesData>( assetBundleName ) );
			}
		}

		private void CreateTexturesArrays()
		{
			// Entry 0 sets the width, height and format of every array, so all entries must match
			// it for the CopyTexture calls to succeed; an empty collection throws here and is
			// caught in Initialize.
			PizzaCheeseResourcesData pizzaCheeseResourcesDataExample = this.PizzaCheeseResourcesDataCollection[0];
			
			// Depth equals the entry count, and the final true requests a full mip chain.
			this.AlbedoTextureStage0Array = new Texture2DArray( pizzaCheeseResourcesDataExample.AlbedoTextureStage0.width, pizzaCheeseResourcesDataExample.AlbedoTextureStage0.height, this.PizzaCheeseResourcesDataCollection.Count, pizzaCheeseResourcesDataExample.AlbedoTextureStage0.format, true );
			this.AlbedoTextureStage1Array = new Texture2DArray( pizzaCheeseResourcesDataExample.AlbedoTextureStage1.width, pizzaCheeseResourcesDataExample.AlbedoTextureStage1.height, this.PizzaCheeseResourcesDataCollection.Count, pizzaCheeseResourcesDataExample.AlbedoTextureStage1.format, true );
			this.AlbedoTextureStage2Array = new Texture2DArray( pizzaCheeseResourcesDataExample.AlbedoTextureStage2.width, pizzaCheeseResourcesDataExample.AlbedoTextureStage2.height, this.PizzaCheeseResourcesDataCollection.Count, pizzaCheeseResourcesDataExample.AlbedoTextureStage2.format, true );
			this.AlbedoTextureStage3Array = new Texture2DArray( pizzaCheeseResourcesDataExample.AlbedoTextureStage3.width, pizzaCheeseResourcesDataExample.AlbedoTextureStage3.height, this.PizzaCheeseResourcesDataCollection.Count, pizzaCheeseResourcesDataExample.AlbedoTextureStage3.format, true );

			// The extra true makes this array linear rather than sRGB, which normal data needs;
			// the other arrays use the default colour space.
			this.NormalTexture2DArray = new Texture2DArray( pizzaCheeseResourcesDataExample.NormalTexture.width, pizzaCheeseResourcesDataExample.NormalTexture.height, this.PizzaCheeseResourcesDataCollection.Count, pizzaCheeseResourcesDataExample.NormalTexture.format, true, true );
			this.MetallicSmoothnessTexture2DArray = new Texture2DArray( pizzaCheeseResourcesDataExample.MetallicSmoothnessTexture.width, pizzaCheeseResourcesDataExample.MetallicSmoothnessTexture.height, this.PizzaCheeseResourcesDataCollection.Count, pizzaCheeseResourcesDataExample.MetallicSmoothnessTexture.format, true );
			this.AmbientOcclusionTexture2DArray = new Texture2DArray( pizzaCheeseResourcesDataExample.AmbientOcclusionTexture.width, pizzaCheeseResourcesDataExample.AmbientOcclusionTexture.height, this.PizzaCheeseResourcesDataCollection.Count, pizzaCheeseResourcesDataExample.AmbientOcclusionTexture.format, true );

			// Copies element 0 of each source texture into slice i of the matching array, on the
			// GPU.
			for ( int i = 0; i < this.PizzaCheeseResourcesDataCollection.Count; ++i )
			{
				PizzaCheeseResourcesData pizzaCheeseResourcesData = this.PizzaCheeseResourcesDataCollection[ i ];
				
				Graphics.CopyTexture( pizzaCheeseResourcesData.AlbedoTextureStage0, 0, this.AlbedoTextureStage0Array, i );
				Graphics.CopyTexture( pizzaCheeseResourcesData.AlbedoTextureStage1, 0, this.AlbedoTextureStage1Array, i );
				Graphics.CopyTexture( pizzaCheeseResourcesData.AlbedoTextureStage2, 0, this.AlbedoTextureStage2Array, i );
				Graphics.CopyTexture( pizzaCheeseResourcesData.AlbedoTextureStage3, 0, this.AlbedoTextureStage3Array, i );

				Graphics.CopyTexture( pizzaCheeseResourcesData.NormalTexture, 0, this.NormalTexture2DArray, i );
				Graphics.CopyTexture( pizzaCheeseResourcesData.MetallicSmoothnessTexture, 0, this.MetallicSmoothnessTexture2DArray, i );
				Graphics.CopyTexture( pizzaCheeseResourcesData.AmbientOcclusionTexture, 0, this.AmbientOcclusionTexture2DArray, i );
			}
		}
	}
}
