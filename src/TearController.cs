/*
 * Drives one tear. It moves at speed along its facing on the y = 0 plane and bounces off the edges
 * of a square of half-width limits. After hitting an object tagged Enemy, it takes that object's
 * heading. Start gives it a random yaw, and touching the Player destroys it.
 */
using UnityEngine;

public class TearController : MonoBehaviour{
    public int speed;
    public int rotationSpeed;
    public int limits;
    public float delta;

    private Rigidbody rb;
    private Quaternion qt;
    private int mode;

    private float collisionAngle;

    private AudioSource audioSource;

    // Start is called before the first frame update
    void Start(){
        // -1 means no Enemy heading is pending. OnCollisionEnter stores one, and Update applies it
        // once and resets.
        collisionAngle = -1;

    	rb = GetComponent<Rigidbody>();
        qt = Quaternion.Euler(0,Random.Range(0,360),0);

        rb.rotation = qt;

        this.mode = Random.Range(0,2);

        this.audioSource = GetComponent<AudioSource>();
    }


    // Update is called once per frame
    void Update(){

        this.forward();

        this.transform.position = new Vector3(this.transform.position.x,0,this.transform.position.z);


        if (transform.position.x > limits)
		{
			// The tear steps delta back inside the edge, and negating yaw mirrors the heading off
			// an X wall. For example, yaw 30 moves along (0.5, 0, 0.87) and yaw -30 along (-0.5,
			// 0, 0.87).
			transform.position = new Vector3(limits - delta, transform.position.y, transform.position.z);   
            qt = Quaternion.Euler(0, -transform.eulerAngles.y, 0);
            transform.rotation = qt;
		}
		if (transform.position.x < -limits)
		{
			transform.position = new Vector3(-limits + delta, transform.position.y, transform.position.z);      
            qt = Quaternion.Euler(0, -transform.eulerAngles.y, 0);
            transform.rotation = qt;  
		}
		if (transform.position.z > limits)
		{
			transform.position = new Vector3(transform.position.x, transform.position.y, limits - delta);
            // 180 minus yaw flips only the Z part. For example, yaw 30 becomes 150, which moves
            // along (0.5, 0, -0.87).
            qt = Quaternion.Euler(0, 180 - transform.eulerAngles.y, 0);
            transform.rotation = qt;
		}
		if (transform.position.z < -limits)
		{
			transform.position = new Vector3(transform.position.x, transform.position.y, -limits + delta);
            qt = Quaternion.Euler(0, 180 - transform.eulerAngles.y, 0);
            transform.rotation = qt;  
		}

        // This runs after the wall checks, so an Enemy heading overrides a bounce in the same
        // frame.
        if(collisionAngle != -1){
            transform.rotation = Quaternion.Euler(0, collisionAngle, 0);

            collisionAngle = -1;
        }
    }

     void OnCollisionEnter(Collision other){
        if(other.gameObject.tag == "Player"){
            Destroy (this.gameObject);
        }
        else if(other.gameObject.tag == "Enemy"){
            collisionAngle = other.transform.eulerAngles.y;
            audioSource.Play();
        }
    }

    /// <summary>
    /// Turning +X by yaw minus 90 gives (sin yaw, 0, cos yaw), which is the facing direction, times
    /// speed.
    /// </summary>
    void forward(){
        rb.velocity = new Vector3(0,0,0);

        rb.velocity += new Vector3(1,0,0);

        rb.velocity = rb.velocity.normalized * speed;

        rb.velocity = Quaternion.Euler(0, transform.eulerAngles.y - 90, 0) * rb.velocity;
    }

    void toward(){
    }

}
