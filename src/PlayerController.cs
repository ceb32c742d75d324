/*
 * Moves the player through its Rigidbody from the keyboard. W/S and Q/E pick a direction and A/D
 * turn the body. Each frame the position is clamped to a square of half-width limits. Hitting an
 * object tagged Enemy plays its sound.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour{
   	public int speed;
    public int rotationSpeed;
    public int limits;
   
    private Rigidbody rb;
    private Quaternion qt;
    private AudioSource audioSource;

    // Start is called before the first frame update
    void Start(){
    	rb = GetComponent<Rigidbody>();
        qt = Quaternion.Euler(0,90,0);

        rb.rotation = qt;

        this.audioSource = GetComponent<AudioSource>();
    }


    // Update is called once per frame
    void Update(){

       	// Velocity is rebuilt from zero every frame, so the body stops when no key is held.
       	rb.velocity = new Vector3(0,0,0);


       	if(Input.GetKey("w")) {
            rb.velocity += new Vector3(1,0,0);
        }

        if(Input.GetKey("s")) {
            rb.velocity += new Vector3(-1,0,0);
        }

        if(Input.GetKey("q")) {
            rb.velocity += new Vector3(0,0,1);
        }

        if(Input.GetKey("e")) {
            rb.velocity += new Vector3(0,0,-1);
        }

        // Normalizing keeps diagonals at the same speed. For example, W+Q gives (1,0,1), which is
        // scaled to length speed instead of about 1.41 times it.
        rb.velocity = rb.velocity.normalized * speed;

        // Input treats +X as forward. Turning it by yaw minus 90 gives the facing direction; at
        // the starting yaw of 90 it is unchanged.
        rb.velocity = Quaternion.Euler(0, transform.eulerAngles.y - 90, 0) * rb.velocity;


        if(Input.GetKey("a")) {
            // rotationSpeed is degrees per frame, so the turn rate follows the frame rate.
            qt = qt * Quaternion.Euler(new Vector3(0,-1,0) * rotationSpeed);
        }

        if(Input.GetKey("d")) {
            qt = qt * Quaternion.Euler(new Vector3(0,1,0) * rotationSpeed);
        }


        rb.rotation = qt ;

        if (transform.position.x > limits)
		{
			transform.position = new Vector3(limits, transform.position.y, transform.position.z);        
		}
		if (transform.position.x < -limits)
		{
			transform.position = new Vector3(-limits, transform.position.y, transform.position.z);        
		}
		if (transform.position.z > limits)
		{
			transform.position = new Vector3(transform.position.x, transform.position.y, limits);        
		}
		if (transform.position.z < -limits)
		{
			transform.position = new Vector3(transform.position.x, transform.position.y, -limits);        
		}
    }

    void OnCollisionEnter(Collision other){
        if(other.gameObject.tag == "Enemy"){
            audioSource.Play();
        }
    }
}
