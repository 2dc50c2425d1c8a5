using UnityEngine;
using TMPro;

/// <summary>
/// Bends each visible character of a TMP text around a circle of the given radius, and redoes this
/// after every mesh regeneration, in edit mode too.
/// </summary>
[ExecuteInEditMode]
public class TMP_CircleWarpEffect : MonoBehaviour
{
    [SerializeField]
    private float radius = 10;
    [SerializeField]
    private bool autoCalculateArc = true;
    [SerializeField]
    private float arcDegrees = 90f;
    [Range(-180, 180)]
    [SerializeField]
    private float angularOffset = -90f;
    [SerializeField]
    [Tooltip("The maximum angular distance between letters, in degrees")]
    private int maxDegreesPerLetter = 360;

    [SerializeField]
    private bool hasMinAngle;
    [Range(-180, 180)]
    [SerializeField]
    private float minAngle;

    [SerializeField]
    private bool hasMaxAngle;
    [Range(-180, 180)]
    [SerializeField]
    private float maxAngle;

    private TMP_Text text;

    /// <summary>
    /// Set while this script forces a mesh update, so the TEXT_CHANGED event it causes does not
    /// start another warp.
    /// </summary>
    private bool isForceUpdatingMesh;

    /// <summary>
    /// The first OnEnable runs before Start; this flag moves that first warp to Start.
    /// </summary>
    private bool isStarted;

    private void Reset()
    {
        text = gameObject.GetComponent<TMP_Text>();
    }

    void Awake()
    {
        if (!text)
        {
            text = gameObject.GetComponent<TMP_Text>();
        }
    }

    void Start()
    {
        isStarted = true;
        WarpText();
    }


    private void OnEnable()
    {
        // Subscribe to event fired when text object has been regenerated.
        if (isStarted)
            WarpText();
        TMPro_EventManager.TEXT_CHANGED_EVENT.Add(ReactToTextChanged);
    }

    private void OnDisable()
    {
        TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(ReactToTextChanged);
        // Regenerates the unwarped mesh so the text appears straight again once disabled.
        text.ForceMeshUpdate();
    }


    void ReactToTextChanged(Object changedObject)
    {
        TMP_Text temp = changedObject as TMP_Text;

        if (temp && text && temp == text && !isForceUpdatingMesh)
        {
            WarpText();
        }
    }

    void OnValidate()
    {
        if (!Application.isPlaying && gameObject.gameObject.activeInHierarchy)
        {
            WarpText();
        }
    }

    void WarpText()
    {
        if (text == null)
        {
            return;
        }
        
        // Every early return below clears this flag again. If it stayed set, later text changes
        // would be ignored.
        isForceUpdatingMesh = true;

        text.ForceMeshUpdate();
        TMP_TextInfo textInfo = text.textInfo;
        if (textInfo == null)
        {
            isForceUpdatingMesh = false;
            return;
        }

        int characterCount = textInfo.characterCount;
        if (characterCount == 0)
        {
            isForceUpdatingMesh = false;
            return;
        }

        Bounds textBounds = text.bounds;

        float minX = textBounds.min.x;
        float maxX = textBounds.max.x;

        // compute the relative position for every character in the mesh.
        // "left-most" would be 0, "right-most" would be 1, "centered" would be 0.5

        // calculate the angle to offset by such that it centers on the current angular position
        float phi = angularOffset;
        // The arc is centred on angularOffset. Example: a 60° arc with an offset of -90 spans -120
        // to -60.
        float totalArcDegrees = CalculateTotalArc(textInfo, in textBounds);
        Vector2 arcRangeRelativeToOffset = new Vector2(-0.5f * totalArcDegrees + angularOffset, 0.5f * totalArcDegrees + angularOffset);

        // The arc is only shifted when exactly one limit is set. Example: with a max of 100 and a
        // range ending at 120, phi moves by -20.
        if (!hasMinAngle && hasMaxAngle)
        {
            if (arcRangeRelativeToOffset.y > maxAngle)
                phi -= (arcRangeRelativeToOffset.y - maxAngle);
        }
        else if (hasMinAngle && !hasMaxAngle)
        {
            if (arcRangeRelativeToOffset.x < minAngle)
                phi += (minAngle - arcRangeRelativeToOffset.x);
        }

        // for every character in the mesh, update position and angle such that the text
        // will lie around a circle
        for (int i = 0; i < characterCount; i++)
        {
            // Invisible characters such as spaces have no quad to move.
            if (!textInfo.characterInfo[i].isVisible)
                continue;

            int vertexIndex = textInfo.characterInfo[i].vertexIndex;
            int materialIndex = textInfo.characterInfo[i].materialReferenceIndex;
            // Vertices are stored per material; each character's four corners start at
            // vertexIndex.
            Vector3[] vertices = textInfo.meshInfo[materialIndex].vertices;

            // compute the horizontal center of the character
            var charHorizontalMidpoint = (Vector3)(new Vector2(
                (vertices[vertexIndex + 0].x + vertices[vertexIndex + 2].x) / 2,
                textInfo.characterInfo[i].baseLine));

            //// subtract it from the vertices
            vertices[vertexIndex + 0] += -charHorizontalMidpoint;
            // Shifting the corners puts the character's baseline centre at the origin, so the
            // rotation below pivots there.
            vertices[vertexIndex + 1] += -charHorizontalMidpoint;
            vertices[vertexIndex + 2] += -charHorizontalMidpoint;
            vertices[vertexIndex + 3] += -charHorizontalMidpoint;

            // measure how far along the text mesh this particular character lies
            // (min: 0, max: 1)
            float zeroToOnePos = (charHorizontalMidpoint.x - minX) / (maxX - minX);

            // The relative position, 0 at the left bound and 1 at the right, picks the character's
            // angle on the arc.
            Matrix4x4 circleTransform = ComputeTransformationMatrix(charHorizontalMidpoint, zeroToOnePos, textInfo, i, totalArcDegrees, phi);
            vertices[vertexIndex + 0] = circleTransform.MultiplyPoint3x4(vertices[vertexIndex + 0]);
            vertices[vertexIndex + 1] = circleTransform.MultiplyPoint3x4(vertices[vertexIndex + 1]);
            vertices[vertexIndex + 2] = circleTransform.MultiplyPoint3x4(vertices[vertexIndex + 2]);
            vertices[vertexIndex + 3] = circleTransform.MultiplyPoint3x4(vertices[vertexIndex + 3]);
        }

        // Pushes the edited vertices without regenerating, since regenerating would undo the warp.
        text.UpdateVertexData();
        isForceUpdatingMesh = false;
    }

    // update the character position, rotation, and other aspects such that mesh will appear curled into a circle
    protected Matrix4x4 ComputeTransformationMatrix(Vector3 charMidBaselinePos, float zeroToOnePos, TMP_TextInfo textInfo, int charIdx, float totalArcDegrees, float angleOffset)
    {
        // given relative char position x \in [-0.5, 0.5], x*arcDegrees determines angle from circle x=0
        float angle = ((zeroToOnePos - 0.5f) * totalArcDegrees + angleOffset) * Mathf.Deg2Rad;

        // take the sine and cosine of the angle
        float sinAngle = Mathf.Sin(angle);
        float cosAngle = Mathf.Cos(angle);

        // Each line below the first sits on a smaller circle. Example: radius 10, first-line
        // extent 2, line 1 gives radius 8.
        float circleRadius = radius - textInfo.lineInfo[0].lineExtents.max.y * textInfo.characterInfo[charIdx].lineNumber;

        // use `angle`, also use radius to get XY coordinates
        Vector2 cosSinRadiusVec = new Vector2(cosAngle * circleRadius, -sinAngle * circleRadius);


        // get the rotation angle such that it lines up with the circle
        return Matrix4x4.TRS(
            new Vector3(cosSinRadiusVec.x, cosSinRadiusVec.y, 0),
            Quaternion.AngleAxis(-Mathf.Atan2(sinAngle, cosAngle) * Mathf.Rad2Deg - 90f, Vector3.forward),
            Vector3.one);
    }

    private float CalculateTotalArc(TMP_TextInfo textInfo, in Bounds textBounds)
    {
        // The result is capped at characters per line times maxDegreesPerLetter. The division is
        // integer, so 10 characters on 3 lines allow 3 × maxDegreesPerLetter.
        float totalArcDegrees = arcDegrees;

        if (autoCalculateArc)
        {
            // calculate arc length in degrees
            var circleCircumference = Mathf.PI * 2 * radius;
            // Example: radius 10 gives a circumference of ≈62.8, ≈0.174 units per degree, so a
            // width of 20 spans ≈115°.
            var unitsForOneDegree = circleCircumference / 360f;
            totalArcDegrees = (textBounds.size.x) / unitsForOneDegree;
        }

        // cap maximum distance between letters to the maximum set
        totalArcDegrees = Mathf.Min(totalArcDegrees, (textInfo.characterCount / textInfo.lineCount) * maxDegreesPerLetter);
        return totalArcDegrees;
    }
}
