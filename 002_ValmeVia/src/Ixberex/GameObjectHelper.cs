/*
 * Resolves a slash-separated path one segment at a time, recursing from each found object to its
 * child, and when build is set it creates missing segments under their parent. An empty path, or a
 * missing segment without build, yields null.
 */
using UnityEngine;

namespace Ixberex {
	public class GameObjectHelper {	
		static public GameObject FindGameObject (GameObject root, string path, bool build, bool dontDestroy) {
			if (path == null || path.Length == 0) {
				return null;
			}
			string[] subPath = path.Split('/');
			if (subPath == null || subPath.Length == 0) {
				return null;
			}
			return FindGameObject(root, subPath, 0, build, dontDestroy);
		}
		
		static public GameObject FindGameObject (GameObject root, string[] subPath, int index, bool build, bool dontDestroy) {
			GameObject current = null;
			if (root == null) {
				// With no root, the first segment is searched scene-wide by name, and every later
				// segment has a parent to search under.
				current = GameObject.Find(subPath[index]);
			} else {
				Transform tran = root.transform.Find(subPath[index]);
				if (tran != null) {
					current = tran.gameObject;
				}
			}
			if (current == null && build) {
				current = new GameObject(subPath[index]);
				if (root != null) {
					current.transform.SetParent(root.transform);
				}
				if(dontDestroy && index==0){
					GameObject.DontDestroyOnLoad(current);
				}
			}
			if(current==null){
				return null;
			}
			if (++index == subPath.Length) {
				return current;
			}
			return FindGameObject(current, subPath, index, build, dontDestroy);
		}
	}
}
