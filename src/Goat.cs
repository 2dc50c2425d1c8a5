/*
 * Moves a NavMeshAgent goat that, while alerted, wanders to random NavMesh points near itself and
 * animates jumps across off-mesh links. Alert, also triggered by the G key, starts a 20-second
 * countdown. Update counts it down and picks a new destination whenever none is set or the current
 * one is within successDistance on the XZ plane. It also starts the Jump coroutine once per link.
 * Jump moves the transform along an arc, then completes the link and clears isJumping.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class Goat : MonoBehaviour
{
    [SerializeField] private Animator animator;
    [SerializeField] private NavMeshAgent nav;
    [SerializeField] private Transform target;
    [SerializeField] private LayerMask mask;

    public float firstRadius;
    public float secondRadius;
    public float successDistance;

    private Vector3 destination;

    private bool wasSet = false;

    private bool _isAlert = false;

    private bool isJumping = false;

    public void Alert()
    {
        IsAlert = true;

        AlertTimeRemaining = 20.0f;

        // Forces a new destination to be picked on the next alerted frame.
        wasSet = false;
    }

    void Start()
    {
        wasSet = false;
    }

    void OnDisable()
    {
        // Coroutines stop when the object is deactivated, so allow a new jump on return.
        isJumping = false;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.G)){
            Alert();
        }

        // When the countdown drops below zero, the alert ends and the timer is clamped to 0.
        if(AlertTimeRemaining > 0.0f){
            AlertTimeRemaining -= Time.deltaTime;
            if(AlertTimeRemaining < 0.0f){
                IsAlert = false;
                AlertTimeRemaining = 0.0f;
            }
        }

        if(IsAlert){

        if (!wasSet || Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(destination.x, destination.z)) <= successDistance)
        {
            wasSet = false;

            // The offset sums a point at firstRadius and one at secondRadius in random directions.
            // With 5 and 2, its length falls between 3 and 7.
            Vector2 firstNormalized = Random.insideUnitCircle.normalized * firstRadius;
            Vector2 secondNormalized = Random.insideUnitCircle.normalized * secondRadius;

            Vector2 circlePoint = firstNormalized + secondNormalized;

            NavMeshHit sample;
            // Samples at a fixed height of 1.1 within 3 units. On failure wasSet stays false, so
            // the search repeats next frame.
            if (NavMesh.SamplePosition(new Vector3(transform.position.x + circlePoint.x, 1.1f, transform.position.z + circlePoint.y), out sample, 3.0f, NavMesh.AllAreas))
            {
                destination = sample.position;
                nav.SetDestination(destination);
                wasSet = true;
                // Moves the target transform onto the chosen point.
                target.position = destination;

            }
        }

        }

        // Jump is started once per link; isJumping stays set until CompleteOffMeshLink runs.
        if(nav.isOnOffMeshLink && !isJumping){
            isJumping = true;
            StartCoroutine(Jump());
        }
    }

    
    private IEnumerator Jump()
    {
        animator.SetBool("RunJump", true);

        NavMeshAgent agent = nav;
        OffMeshLinkData data = agent.currentOffMeshLinkData;

        Vector3 startPos = agent.transform.position;
        Vector3 endPos = data.endPos + Vector3.up * agent.baseOffset;

        // Arc height is half the X distance only. Example: start x 0 and end x 4 give height 2,
        // while a purely Z-direction jump gets no height.
        float height = Mathf.Abs(startPos.x - endPos.x)/2.0f;
        // The jump travels at 4 units per second, so an 8-unit link takes 2 seconds.
        float duration = Vector3.Distance(startPos, endPos) / 1.0f / 4.0f;

        float progress = 0.0f;
        while (progress < 1.0f)
        {
            // 4h(p - p²) is 0 at both ends and peaks at h when p is 0.5.
            float height2 = height * 4.0f * (progress - progress * progress);

            agent.transform.position = Vector3.Lerp(startPos, endPos, progress) + height2 * Vector3.up;

            progress += Time.deltaTime / duration;

            yield return null;
        }

        animator.SetBool("RunJump", false);

        // Waits 0.2 s after the landing animation flag clears before handing control back to the
        // agent.
        yield return new WaitForSeconds(0.2f);
        agent.CompleteOffMeshLink();
        isJumping = false;
    }

    public bool IsAlert {
        get => _isAlert;
        // Keeps the Animator's Alert parameter in step with the flag.
        set {
            _isAlert = value;
            animator.SetBool("Alert", value);
        }
    }


    public float AlertTimeRemaining { get; private set; }
}
