/*
 * Builds a frame mesh behind a text object: whenever the text renderer's bounds change, it makes
 * an eight-sided outline around them, widened by offsets and with the corners cut off, both scaled
 * by the text's scale. The frame destroys itself once the text object is gone. textFloater must be
 * assigned before Start runs.
 */
using UnityEngine;

public class TextFrame : MonoBehaviour {

	public GameObject textFloater;

	
	MeshFilter meshFilter;
	MeshRenderer meshRenderer;
	TextMesh textMesh;

	public Material material;

	Bounds current;
	Mesh frameMesh;

	public float cutOffSize=1;

	public float xOffset=1;
	public float yOffset=1;

	// Use this for initialization
	void Start () {
		if(textFloater==null){
			Debug.Log ("WTF??");
			return;
		}

		textMesh=textFloater.GetComponent<TextMesh>();

		meshFilter=GetComponent<MeshFilter>();
		meshRenderer=GetComponent<MeshRenderer>();
	}
	
	// Update is called once per frame
	void Update () {
		if(textFloater==null){
			Destroy (gameObject);
			return;
		}

		Bounds b=textFloater.renderer.bounds;

		if(!b.Equals(current)){
			// current is not updated here, so the check is repeated every frame until the text
			// becomes active again.
			if(!textFloater.activeSelf){
				meshFilter.mesh=null;
				return;
			}

			// Scaled by the length of the text's scale vector: a unit scale (1,1,1) gives a factor
			// of about 1.73.
			float cutOff=cutOffSize*textFloater.transform.localScale.magnitude;
			float xd=xOffset*textFloater.transform.localScale.magnitude;
			float yd=yOffset*textFloater.transform.localScale.magnitude;

			// The bounds are in world space; the mesh vertices are local to this frame.
			Vector3 min= transform.InverseTransformPoint(b.min);
			Vector3 max= transform.InverseTransformPoint(b.max);

			Vector3 cutOffUp=Vector3.up*cutOff;
			Vector3 cutOffLeft=Vector3.left*cutOff;
			Vector3 cutOffDown=Vector3.down*cutOff;
			Vector3 cutOffRight=Vector3.right*cutOff;
	
			// The last rebuild's mesh goes, also when the filter has already let go of it.
			if(frameMesh!=null){
				Destroy(frameMesh);
			}
			Mesh m=new Mesh();
			frameMesh=m;
			
			// Eight vertices are written below, two per corner of the padded rectangle, clockwise
			// from the top left; each pair is moved along the two edges that meet at that corner,
			// which cuts that corner off.
			Vector3[] vertices=new Vector3[3*4];
			Vector2[] uv=new Vector2[3*4];
			int[] triangles=new int[6*3];
			
			int cur=0;

			vertices[cur++]=cutOffLeft+new Vector3(min.x-xd, max.y+yd, min.z);
			vertices[cur++]=cutOffUp+new Vector3(min.x-xd, max.y+yd, min.z);

			vertices[cur++]=cutOffUp+new Vector3(max.x+xd, max.y+yd, min.z);
			vertices[cur++]=cutOffRight+new Vector3(max.x+xd, max.y+yd, min.z);

			vertices[cur++]=cutOffRight+new Vector3(max.x+xd, min.y-yd, min.z);
			vertices[cur++]=cutOffDown+new Vector3(max.x+xd, min.y-yd, min.z);

			vertices[cur++]=cutOffDown+new Vector3(min.x-xd, min.y-yd, min.z);
			vertices[cur++]=cutOffLeft+new Vector3(min.x-xd, min.y-yd, min.z);

			// A fan from vertex 0: triangles (0,1,2), (0,2,3) up to (0,6,7) cover the octagon.
			for(int n=0;n<6;n++){
				triangles[n*3]=0;
				triangles[n*3+1]=n+1;
				triangles[n*3+2]=n+2;
			}

			m.vertices=vertices;
			m.uv=uv;
			m.triangles=triangles;
			m.RecalculateNormals();
			m.RecalculateBounds();
			m.Optimize();

			meshFilter.mesh=m;

			meshRenderer.material=material;

			// Stored so the mesh is rebuilt only when the bounds change.
			current=b;
		}
	}
}
