/*
 * Fades a black shadow sprite in or out when the shared GameConstants.Weather shadow flag changes,
 * and each frame flips its small offset by the parent's yaw.
 */
using UnityEngine;

public class Shadow : MonoBehaviour
{
    private SpriteRenderer sr;

    public bool isHorisontalShadow;

    private float nextTime;

    private float x_Indent = 0.03f;

    private void Start()
    {
        transform.localPosition = new Vector3(x_Indent, isHorisontalShadow ? 0f : x_Indent, 0f);
        sr = GetComponent<SpriteRenderer>();
        sr.color = new Color(0f, 0f, 0f, GameConstants.Weather.isShadowEnabled ? 0.4f : 0f);
    }

    private void Update()
    {
        bool isShadowEnabled = GameConstants.Weather.isShadowEnabled;
        if ((isShadowEnabled && sr.color.a < 0.392156869f) || (!isShadowEnabled && sr.color.a > 0f))
        {
            nextTime -= Time.deltaTime;
            
            // Over TimeToChange seconds, alpha moves by 1/2.55, about 0.39, which is a full fade.
            float alphaStep = (isShadowEnabled ? 1 : -1) * (Time.deltaTime / GameConstants.Weather.TimeToChange) / 2.55f;
            sr.color = new Color(0f, 0f, 0f, sr.color.a + alphaStep);
        }
        int xSign = 1;
        int ySign = 1;
        // Degrees to radians; the cosine and sine of the yaw pick the offset's direction.
        if (Mathf.Cos(transform.parent.eulerAngles.y * 0.017453292f) < 0f)
        {
            xSign = -1;
        }
        if (Mathf.Sin(transform.parent.eulerAngles.y * 0.017453292f) > 0f)
        {
            ySign = -1;
        }
        transform.localPosition = new Vector3(x_Indent * xSign, isHorisontalShadow ? 0f : (-x_Indent * ySign), 0f);
    }
}
