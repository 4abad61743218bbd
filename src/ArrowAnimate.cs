/*
 * Moves the object back and forth along its up axis: each physics step advances a timer and
 * offsets the Awake position by amplitude times the curve value.
 */
using UnityEngine;
/// <summary>
/// Кривая анимации, для курсора выбора награды.
/// </summary>
public class ArrowAnimate : MonoBehaviour
{
    [SerializeField] private AnimationCurve moveCurve = null;

    [SerializeField] private float amplitude;


    private float timeCurve = 0f;
    private Transform tr;
    private Vector3 startPos;




    private void Awake()
    {
        tr = transform;
        timeCurve = 0;
        startPos = tr.localPosition;
    }

    private void OnEnable()
    {
        // Re-enabling the object restarts the curve from time zero.
        timeCurve = 0;
    }

    private void FixedUpdate()
    {
        timeCurve += Time.deltaTime;
        tr.localPosition = startPos + tr.up.normalized * amplitude * moveCurve.Evaluate(timeCurve);
    }
}
