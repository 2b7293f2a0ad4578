using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Mesh/Combine Children")]
public class CombineChildren : MonoBehaviour {
    void Start () {	
		// Calculate world to local matrix
		Matrix4x4 myMatrix = transform.worldToLocalMatrix;
		
		// Setup a dictionary that holds combine infos in lists, the lists are accessed by shared material names
		Dictionary<string,List<CombineInstance>> combines = new Dictionary<string, List<CombineInstance>>();
		Dictionary<string,Material> namedMaterials = new Dictionary<string,Material>();

	    foreach (MeshRenderer meshRenderer in GetComponentsInChildren<MeshRenderer>()) {
		    foreach (Material material in meshRenderer.sharedMaterials) {
			    if (material != null){
                    if (!combines.ContainsKey(material.name))
				    {
					    combines.Add (material.name, new List<CombineInstance>());
					    namedMaterials.Add (material.name,material);
                    }
                }

            }
	    }

        // Collect Mesh infos 
		foreach (MeshFilter filter in GetComponentsInChildren<MeshFilter>()) {

			if (filter.sharedMesh == null) continue;
            Renderer meshRenderer = filter.GetComponent<Renderer>();

            // Meshes without a renderer are skipped; renderers with no material or several
            // materials are skipped and keep drawing on their own.
            if (meshRenderer == null || meshRenderer.sharedMaterial == null)
                continue;

            if (meshRenderer.sharedMaterials.Length > 1)
                continue;

            CombineInstance ci = new CombineInstance();
			ci.mesh = filter.sharedMesh;
			ci.transform = myMatrix * filter.transform.localToWorldMatrix;
            combines[meshRenderer.sharedMaterial.name].Add(ci);

            // Only the renderer is removed; the filter and GameObject stay.
            Destroy(meshRenderer);
		}
		
		// Create one child game object for each material and assign the combined meshes to it
	    foreach (Material material in namedMaterials.Values) {
			GameObject go = new GameObject("Combined mesh");
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;

			// Setup mesh filter and renderer
			MeshFilter filter = go.AddComponent<MeshFilter>();
			// Merges into one submesh and applies the transforms, giving one draw call per
			// material.
			filter.mesh.CombineMeshes(combines[material.name].ToArray(), true, true);
			
            MeshRenderer curRenderer = go.AddComponent<MeshRenderer>();
			curRenderer.material = material;

		}
    }
}
