/*
 * Orbits the camera around the player with the mouse. It keeps an offset from the player (eye) and
 * a look direction (at), turns both by the mouse each frame, and places the camera at the player
 * plus that offset.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public GameObject player;

    private Vector3 at;
    private Vector3 eye;

    public float horizontalSpeed = 2.0f;
    public float verticalSpeed = 2.0f;

    private void Start(){
        Cursor.visible = false;

        this.eye = new Vector3(-2.0f,2.0f,0.0f);
        this.at = new Vector3(4.0f,-2.0f,0.0f);

        this.transform.position = eye;
        this.transform.rotation = Quaternion.LookRotation(this.at);        
    }

    private void Update(){

        Vector3 positionOld = this.transform.position;
        Quaternion rotationOld = this.transform.rotation;

        Vector3 eyeOld = eye;
        Vector3 atOld = at;


        float horizontal = horizontalSpeed * Input.GetAxis("Mouse X");
        float vertical = verticalSpeed * Input.GetAxis("Mouse Y");

        // The vertical turn is split between the X and Z axes by the camera's yaw. At yaw 0, z is
        // 1 and y is 0, so all of it goes about X.
        float z = Mathf.Cos(this.transform.eulerAngles.y * Mathf.PI/180f);
        float y = Mathf.Sin(this.transform.eulerAngles.y * Mathf.PI/180f);

        eye = Quaternion.Euler(-vertical*z, horizontal, vertical*y) * eye;
        at = Quaternion.Euler(-vertical*z, horizontal, vertical*y) * at;


        this.transform.position = eye + player.transform.position;
        this.transform.rotation = Quaternion.LookRotation(at);
        
        // A pitch from 80 to 345 degrees is refused: the frame is undone and only the horizontal
        // turn is applied again.
        if(this.transform.eulerAngles.x > 80 && this.transform.eulerAngles.x < 345){
            eye = eyeOld;
            at = atOld;

            this.transform.position = positionOld;
            this.transform.rotation = rotationOld;

            eye = Quaternion.Euler(0, horizontal, 0) * eye;
            at = Quaternion.Euler(0, horizontal, 0) * at;

            this.transform.position = eye + player.transform.position;
            this.transform.rotation = Quaternion.LookRotation(at);
        }
    }
}
