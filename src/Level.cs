/*
 * Each puzzle piece checks, during physics steps while its Rigidbody is not spinning, whether its
 * pose matches either target rotation and the target position within tolerance. It publishes the
 * result as 0 or 1 in figureValid for Victory to sum. Once Victory sets difficulty to -1, the
 * piece instead eases onto its target pose.
 */
using UnityEngine;

public class Level : MonoBehaviour
{
    public float toleranceRot;
    public float tolerancePos;
    public Vector3 solRot;
    public Vector3 solRotAlt;
    public Vector3 solPos;
    public int figureValid;

    private Rigidbody _rb;

    private float _angle;
    private float _angleAlt;
    private float _dist;

    private Victory _scriptCanvas;

    private float currentLerpTime;
    /// <summary>
    /// Length of the ease in seconds; currentLerpTime / lerpTime is the blend factor, so 50 s after
    /// load gives 0.25.
    /// </summary>
    private float lerpTime = 200;


	// Use this for initialization
	void Start ()
    {
        _rb = transform.GetComponent<Rigidbody>();

        GameObject.Find("Main Camera").GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("sound");

        _scriptCanvas = GameObject.Find("Canvas").GetComponent<Victory>();

        figureValid = 0;
	}
	
	void FixedUpdate ()
    {
        _Victory();
        _Time();

        if(_scriptCanvas.difficulty == -1)
        {
            _Anim();
        }
	}


    void _Time()
    {
        currentLerpTime += Time.deltaTime;

        if (currentLerpTime > lerpTime)
        {
            currentLerpTime = lerpTime;
        }
    }

    void _Anim()
    {
        // Each step lerps from the current position rather than the start, so the piece converges
        // faster than the linear factor alone suggests.
        transform.position = Vector3.Lerp(transform.position, solPos, currentLerpTime / lerpTime);

        // Uses the last at-rest measurement: an _angle within toleranceRot eases toward solRot,
        // otherwise toward solRotAlt.
        if (_angle >= -this.toleranceRot && _angle <= this.toleranceRot)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(solRot), currentLerpTime / lerpTime);
        }
        else
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(solRotAlt), currentLerpTime / lerpTime);
        }
    }

    void _Victory()
    {

        // The pose is scored only when all three spin components are exactly zero; while the piece
        // turns, figureValid keeps its previous value.
        if (this._rb.angularVelocity.x == 0 && this._rb.angularVelocity.y == 0 && this._rb.angularVelocity.z == 0)
        {
            this._angle = Quaternion.Angle(Quaternion.Euler(this.solRot), this.transform.rotation);
            this._angleAlt = Quaternion.Angle(Quaternion.Euler(this.solRotAlt), this.transform.rotation);

            this._dist = Vector3.Distance(this.solPos, this.transform.position);

            Debug.Log("angle : " + this._angle + "; angleAlt : " + this._angleAlt + "; dist : " + this._dist);

            // A piece is valid if either rotation is within toleranceRot degrees and its position
            // is within tolerancePos; with toleranceRot 10, an angleAlt of 7 passes.
            if (((this._angle >= -this.toleranceRot && this._angle <= this.toleranceRot) || (this._angleAlt >= -this.toleranceRot && this._angleAlt <= this.toleranceRot)) && (this._dist >= -this.tolerancePos && this._dist <= this.tolerancePos))
            {
                this.figureValid = 1;
            }
            else
            {
                this.figureValid = 0;
            }
        }
        
    }

}
