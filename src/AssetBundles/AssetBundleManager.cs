using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System;
using Object = UnityEngine.Object;

namespace AssetBundles
{
	/// <summary>
	/// Implements IEnumerator so a coroutine can yield on the operation. It keeps waiting while
	/// MoveNext is true, which lasts until IsDone.
	/// </summary>
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public abstract bool Update();

		public abstract bool IsDone();

		#region IEnumerator implementation
		public object Current {
			get {
				// Null makes the coroutine resume on the next frame.
				return null;
			}
		}
		public bool MoveNext() {
			return !IsDone();
		}
		public void Reset() {

		}
		#endregion
	}
	
	public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation {
		public abstract T GetAsset<T>() where T : UnityEngine.Object;
	}

	public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation {
		
		Object m_SimulatedObject;

		public AssetBundleLoadAssetOperationSimulation(Object simulatedObject) {
			m_SimulatedObject = simulatedObject;
		}

		public override T GetAsset<T>() {
			return m_SimulatedObject as T;
		}

		/// <summary>
		/// A simulated load is complete from construction, so it needs no further updates.
		/// </summary>
		public override bool Update() {
			return false;
		}

		public override bool IsDone() {
			return true;
		}
	}

	public class LoadedAssetBundle {
		public AssetBundle m_AssetBundle;
		public int m_ReferencedCount;

		public LoadedAssetBundle(AssetBundle assetBundle) {
			m_AssetBundle = assetBundle;
			// Starts at one because the bundle is stored on behalf of its first requester.
			m_ReferencedCount = 1;	
		}
	}

	public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
	{
		public AssetBundleLoadManifestOperation(string bundleName, string assetName, System.Type type)
			: base(bundleName, assetName, type)
		{

		}

		public override bool Update()
		{
			base.Update();

			// Keeps returning true while the load is still running. On completion it publishes the
			// manifest globally and returns false.
			if (m_Request != null && m_Request.isDone) {
				AssetBundleManager.AssetBundleManifestObject  = GetAsset<AssetBundleManifest>();
				return false;
			}
		
			return true;
		}
	}
}
