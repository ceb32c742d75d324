/*
 * Sets up and watches a round. Start scatters copies of the tree and tear objects over square
 * areas away from the origin and takes the first two audio sources. Update quits on Escape. Once
 * no object tagged Enemy is left, it swaps the first sound for the second, and finish keeps that
 * swap to one time.
 */
using UnityEngine;

/// <summary>
/// Serializable, so the prefab, count and half-width of the spawn square can be set in the
/// Inspector.
/// </summary>
[System.Serializable]

public class Trees{
	public GameObject tree;
	public int n;
	public int range;
}

[System.Serializable]

public class Tears{
	public GameObject tear;
	public int n;
	public int range;
}

public class GameController : MonoBehaviour
{
	public Trees trees;
	public Tears tears;
	private AudioSource[] audioSources;
    private AudioSource audioSource0;
    private AudioSource audioSource1;
    private bool finish;

	// Start is called before the first frame update
	void Start(){
		SpawnTrees(trees.n);
		SpawnTears(tears.n);
        audioSources = GetComponents<AudioSource>();
        // This object needs at least two AudioSource components.
        audioSource0 = audioSources[0];
        audioSource1 = audioSources[1];
        audioSource0.playOnAwake = true;

        this.finish = false;

	}

	// Update is called once per frame
	void Update()
    {
    	if(Input.GetKey("escape")) {
            Application.Quit();
        }

        if(GameObject.FindGameObjectsWithTag("Enemy").Length == 0 && !finish){
            audioSource0.Stop();
            audioSource1.Play();

            this.finish = true;
        } 
    }

	void SpawnTrees(int n){
		for(int i=0 ; i < n ; i++){
			// The int overload is used, so positions are whole numbers from -range to range-1.
			float x = Random.Range(-trees.range, trees.range);
			float z = Random.Range(-trees.range, trees.range);

			// Points closer than 2.5 to the origin are drawn again. For example, (1,2) at about
			// 2.24 is redrawn.
			while(Mathf.Sqrt(Mathf.Pow(x, 2) + Mathf.Pow(z, 2)) < 2.5){
				x = Random.Range(-trees.range, trees.range);
				z = Random.Range(-trees.range, trees.range);
			}

			
			Vector3 position = new Vector3(x, 0, z);

			Quaternion rotation = Quaternion.identity;

			Instantiate(trees.tree, position, rotation);
		}
	}

	void SpawnTears(int n){
		for(int i=0 ; i < n ; i++){
			// Random.value adds 0 to 1, so tears get fractional positions from -range to range.
			float x = Random.Range(-tears.range, tears.range) + Random.value;
			float z = Random.Range(-tears.range, tears.range) + Random.value;

			while(Mathf.Sqrt(Mathf.Pow(x, 2) + Mathf.Pow(z, 2)) < 2.5){
				x = Random.Range(-tears.range, tears.range) + Random.value;
				z = Random.Range(-tears.range, tears.range) + Random.value;
			}

			Vector3 position = new Vector3(x, 0, z);

			Quaternion rotation = Quaternion.identity;

			Instantiate(tears.tear, position, rotation);
		}

	}
}
