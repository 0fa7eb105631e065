/*
 * Simulates a vertical punch and a box carried on a conveyor, driven by boolean actuator IDs and
 * recording boolean sensor IDs. Awake caches the rigidbodies and starting poses and derives the
 * box support-check slab, and Start looks up the optional HTTP manager. Turning an actuator on
 * starts a per-frame coroutine that sets the punch velocity, or sets the box's horizontal velocity
 * while it rests on a conveyor-layer surface and scrolls the conveyor texture. Each start first
 * stops the previous coroutine of its kind, so at most one punch run and one conveyor run exist.
 * ResetMechanismState stops both runs and teleports the bodies back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Mechanism : MonoBehaviour
{
    // --- Componentes e Referências --- 
    [Header("Referências de Componentes")]
    [Tooltip("O GameObject que representa o punch. DEVE ter um componente Rigidbody.")]
    [SerializeField] private GameObject punch;
    [Tooltip("O GameObject que representa a caixa no conveyor. Deve ter um Rigidbody (não cinemático) e um Collider.")]
    [SerializeField] private GameObject box;
    [Tooltip("O Renderer da malha do conveyor para o scroll da textura.")]
    [SerializeField] private Renderer conveyorRenderer;

    // --- Configurações de Movimento ---
    [Header("Configurações de Movimento")]
    [Tooltip("Velocidade com que o punch se move para cima e para baixo.")]
    [SerializeField] private float punchMoveSpeed = 1f;
    /// <summary>
    /// Units per second along the box's right axis as it was when the run started. It is written to
    /// the x and z of the box velocity every frame while the box is supported.
    /// </summary>
    [Tooltip("Velocidade alvo para a caixa no conveyor quando movida ativamente pela simulação física do conveyor.")]
    [SerializeField] private float conveyorTargetSpeed = 1f;
    /// <summary>
    /// Multiplied by the speed and Time.deltaTime to give each frame's UV step. For example, 1 ×
    /// 0.165 at 60 FPS moves the offset by about 0.00275 per frame.
    /// </summary>
    [Tooltip("Fator para ajustar a rapidez com que a textura do conveyor rola em relação à velocidade efetiva da caixa no conveyor.")]
    [SerializeField] private float conveyorTextureScrollFactor = 0.165f;
    /// <summary>
    /// A point in the box's local space. TransformPoint later applies the box's position, rotation
    /// and scale to it.
    /// </summary>
    [Tooltip("Deslocamento do pivot da caixa para o centro da área de verificação de suporte (relativo ao espaço local da caixa). Calculado no Awake se Vector3.zero.")]
    [SerializeField] private Vector3 boxSupportCheckOffset = Vector3.zero;
    /// <summary>
    /// Passed to Physics.CheckBox as world units with no scaling, unlike the offset. Awake derives
    /// it from world-space bounds.
    /// </summary>
    [Tooltip("Metade das extensões (metade do tamanho) da área usada para a verificação de suporte. Calculado no Awake se Vector3.zero.")]
    [SerializeField] private Vector3 boxSupportCheckHalfExtents = Vector3.zero;
    /// <summary>
    /// An empty mask makes CheckBox find nothing, so the box is never driven. Awake also skips the
    /// layer warning when the mask is empty.
    /// </summary>
    [Header("Deteção de Suporte da Caixa")]
    [Tooltip("LayerMask para o que é considerado uma 'Superfície do Conveyor' que pode suportar e mover a caixa.")]
    [SerializeField] private LayerMask conveyorSurfaceLayerMask;

    // --- Configuração de Reset ---
    [Header("Configuração de Reset")]
    [Tooltip("O Transform que define a posição e rotação inicial para a caixa quando resetada. Se nulo, usa a pose inicial da cena.")]
    [SerializeField] private Transform boxResetPoint;
    [Tooltip("O Transform que define a posição e rotação inicial para o punch quando resetado. Se nulo, usa a pose inicial da cena.")]
    [SerializeField] private Transform punchResetPoint;

    /// <summary>
    /// Checked on every start and public stop. Each post is started as its own coroutine, and this
    /// component does not wait for the reply.
    /// </summary>
    [Header("Comunicação Externa")]
    [Tooltip("Se marcado, o mecanismo tentará enviar posts HTTP através do HTTPPostManager ao executar certas ações. Controlado via Inspector do Unity.")]
    [SerializeField] private bool enviarPostsHttpControladoPelaUI = false;

    // --- Estado do Mecanismo e Cache --- 
    private Coroutine punchMovementCoroutine;
    /// <summary>
    /// The handles also act as loop flags. Each movement loop repeats only while its handle is
    /// non-null, and the internal stop methods null it right after StopCoroutine.
    /// </summary>
    private Coroutine conveyorMovementCoroutine;
    /// <summary>
    /// Found once in Start. If the scene has none it stays null, and every post is skipped without
    /// another message.
    /// </summary>
    private HTTPPostManager httpPostManager;
    // --- Propriedades dos Sensores (Leitura Segura) ---
    public bool IsPunchDownSensorActive { get; private set; } = false;
    public bool IsPunchUpSensorActive { get; private set; } = false;
    public bool IsConveyorRightSensorActive { get; private set; } = false;
    public bool IsConveyorLeftSensorActive { get; private set; } = false;
    // Cache de componentes e estado inicial
    private Rigidbody boxRigidbody;
    private Collider boxCollider;
    private Rigidbody punchRigidbody;
    private Vector3 initialBoxPosition;
    private Quaternion initialBoxRotation;
    /// <summary>
    /// Captured in Awake and restored one physics step after a reset, because the reset turns
    /// interpolation off.
    /// </summary>
    private RigidbodyInterpolation initialBoxInterpolation;
    private Vector3 initialPunchPosition;
    private Quaternion initialPunchRotation;
    private RigidbodyInterpolation initialPunchInterpolation;
    // --- Unity Methods ---

    private enum ConveyorCommandDirection
    {
        None,
        Left,
        Right
    }


    /// <summary>
    /// Each missing reference is logged rather than thrown. The later methods test their own
    /// references for null, so a partly wired scene still runs the parts that exist.
    /// </summary>
    void Awake()
    {
        // --- Inicialização e Validação do Punch ---
        if (punch == null) 
        { 
            Debug.LogError("[Mechanism] ERRO: GameObject do Punch não atribuído!", this); 
        }
        else
        {
            punchRigidbody = punch.GetComponent<Rigidbody>();
            if (punchRigidbody == null) 
            { 
                Debug.LogError("[Mechanism] ERRO: GameObject do Punch não tem um componente Rigidbody! Adicione um Rigidbody ao GameObject do Punch para movimento baseado em física.", this); 
            }
            else
            {
                initialPunchInterpolation = punchRigidbody.interpolation;
            }

            // The pose is recorded even without a Rigidbody, but ResetPunchState returns early in
            // that case, so it is never used.
            initialPunchPosition = punch.transform.position;
            initialPunchRotation = punch.transform.rotation;
        }

        // --- Inicialização e Validação do Conveyor/Renderer ---
        if (conveyorRenderer == null) 
        { 
            Debug.LogWarning("[Mechanism] AVISO: Renderer do Conveyor não atribuído. Animação de textura pode não funcionar.", this); 
        }
        else if (conveyorSurfaceLayerMask.value != 0 && !IsLayerInMask(conveyorRenderer.gameObject.layer, conveyorSurfaceLayerMask))
        {
            Debug.LogWarning($"[Mechanism] Layer do Conveyor Renderer ('{LayerMask.LayerToName(conveyorRenderer.gameObject.layer)}') não está na 'Conveyor Surface Layer Mask' selecionada ('{LayerMaskToString(conveyorSurfaceLayerMask)}'). A deteção de suporte da caixa pode falhar.", conveyorRenderer.gameObject);
        }

        // --- Inicialização e Validação da Caixa ---
        if (box == null) 
        { 
            Debug.LogError("[Mechanism] ERRO: GameObject da Caixa não atribuído!", this); 
        }
        else
        {
            boxRigidbody = box.GetComponent<Rigidbody>();
            boxCollider = box.GetComponent<Collider>();

            if (boxRigidbody == null) 
            { 
                Debug.LogError("[Mechanism] ERRO: Rigidbody da Caixa não encontrado!", this); 
            }
            else
            {
                 initialBoxInterpolation = boxRigidbody.interpolation;
            }

            if (boxCollider == null)
            {
                 Debug.LogWarning("[Mechanism] AVISO: Collider da Caixa não encontrado. Interações físicas podem não ocorrer corretamente.", this);
            }

            initialBoxPosition = box.transform.position;
            initialBoxRotation = box.transform.rotation;

            // Calcular parâmetros da verificação de suporte da caixa automaticamente se o collider existir e os valores não estiverem definidos
             if (boxCollider != null)
            {
                if (boxSupportCheckOffset == Vector3.zero)
                {
                    // Places the check just under the box's bottom face. Example: bounds extents.y
                    // of 0.5 gives an offset of (0, -0.505, 0). Bounds are world-space, so the
                    // height is divided by the box's scale to give the offset in its local space.
                    boxSupportCheckOffset = Vector3.down * ((boxCollider.bounds.extents.y + 0.005f) / box.transform.lossyScale.y);
                }
                // Example: bounds extents of (0.5, 0.5, 0.5) give half extents of (0.475, 0.01,
                // 0.475), a thin slab 95% as wide and deep as the box. The bounds are axis-aligned
                // in world space, so for a rotated box they describe the enclosing box rather than
                // its own faces.
                if (boxSupportCheckHalfExtents == Vector3.zero)
                {
                    boxSupportCheckHalfExtents = new Vector3(boxCollider.bounds.extents.x * 0.95f, 0.01f, boxCollider.bounds.extents.z * 0.95f);
                }
            }
             else if (boxSupportCheckOffset == Vector3.zero || boxSupportCheckHalfExtents == Vector3.zero)
             {
                  Debug.LogWarning("[Mechanism] AVISO: Collider da Caixa não encontrado, e Box Support Check Offset/HalfExtents não foram definidos manualmente. A deteção de suporte da caixa pode não funcionar.", this);
             }
        }

        // --- Validação de Pontos de Reset ---
        if (boxResetPoint == null) 
        { 
            Debug.LogWarning("[Mechanism] AVISO: Transform de Reset da Caixa não atribuído. A caixa será resetada para a sua pose inicial na cena.", this); 
        }
        if (punchResetPoint == null) 
        { 
            Debug.LogWarning("[Mechanism] AVISO: Transform de Reset do Punch não atribuído. O punch será resetado para a sua pose inicial na cena.", this); 
        }
    }

    /// <summary>
    /// Runs after every Awake in the scene. FindObjectOfType picks one manager if several exist.
    /// </summary>
    void Start()
    {
        httpPostManager = FindObjectOfType<HTTPPostManager>();
        if (httpPostManager == null && enviarPostsHttpControladoPelaUI)
        {
            Debug.LogWarning("[Mechanism] AVISO: 'Enviar Posts HTTP Controlado Pela UI' está ativo, mas HTTPPostManager não foi encontrado na cena. Os posts não serão enviados.", this);
        }
    }

    // --- Métodos de Reset (Públicos) ---
    public void ResetMechanismState()
    {
        Debug.Log("[Mechanism] Reset completo do estado do mecanismo iniciado.");
        // Movement stops before the teleport so no running loop writes a velocity back onto the
        // reset bodies in the next frame. The internal stops are used, so a reset sends no stop
        // posts.
        StopAllMovementCoroutines();
        ResetBoxState();
        ResetPunchState();
    }

    private void StopAllMovementCoroutines()
    {
        StopPunchInternal();
        StopConveyorInternal();
    }

    private void ResetBoxState()
    {
        if (box == null || boxRigidbody == null) return;

        // Interpolation is switched off during the teleport so the render does not blend from the
        // old pose to the new one. The scene's setting is restored after the next physics step.
        boxRigidbody.interpolation = RigidbodyInterpolation.None;

        if (boxResetPoint != null)
        {
            boxRigidbody.position = boxResetPoint.position;
            boxRigidbody.rotation = boxResetPoint.rotation;
        }
        else
        {
            boxRigidbody.position = initialBoxPosition;
            boxRigidbody.rotation = initialBoxRotation;
        }

        // A reset always leaves the box non-kinematic, so the zeroed velocities and later conveyor
        // velocities act on it.
        if (boxRigidbody.isKinematic) 
        { 
            boxRigidbody.isKinematic = false; 
        }

        boxRigidbody.linearVelocity = Vector3.zero;
        boxRigidbody.angularVelocity = Vector3.zero;

        // A second reset before the physics step starts another restore. Both write the same
        // captured setting.
        StartCoroutine(RestoreInterpolation(boxRigidbody, initialBoxInterpolation));
    }

    private void ResetPunchState()
    {
        if (punch == null || punchRigidbody == null) return;

        // This is the same teleport sequence as the box, except that isKinematic is left as it is.
        punchRigidbody.interpolation = RigidbodyInterpolation.None;

        if (punchResetPoint != null)
        {
            punchRigidbody.position = punchResetPoint.position;
            punchRigidbody.rotation = punchResetPoint.rotation;
        }
        else
        {
            punchRigidbody.position = initialPunchPosition;
            punchRigidbody.rotation = initialPunchRotation;
        }

        punchRigidbody.linearVelocity = Vector3.zero;
        punchRigidbody.angularVelocity = Vector3.zero;
        
        StartCoroutine(RestoreInterpolation(punchRigidbody, initialPunchInterpolation));
    }

    private IEnumerator RestoreInterpolation(Rigidbody rb, RigidbodyInterpolation previousInterpolationSetting)
    {
        // The wait lets one physics step simulate the teleported pose with interpolation off. The
        // null check covers a body destroyed in the meantime.
        yield return new WaitForFixedUpdate();
        if (rb != null)
        {
            rb.interpolation = previousInterpolationSetting;
        }
    }
    // ---------------------------

    public void OnActuatorChange(string actuatorId, bool newValue)
    {
        // Any false value on a punch ID stops the punch in whichever direction it is moving. For
        // example, turning Q1_5 off while Q1_4 is driving down halts the downward move; the
        // conveyor IDs Q1_6 and Q1_7 behave the same way.
        switch (actuatorId)
        {
            case "Q1_4":
                if (newValue) InitiateMovePunchDown();
                else StopPunch();
                break;
            case "Q1_5":
                if (newValue) InitiateMovePunchUp();
                else StopPunch();
                break;
            case "Q1_6":
                if (newValue) InitiateMoveConveyorRight();
                else StopConveyor();
                break;
            case "Q1_7":
                if (newValue) InitiateMoveConveyorLeft();
                else StopConveyor();
                break;
            default:
                Debug.LogWarning($"[Mechanism] ID de atuador desconhecido: '{actuatorId}'.", this);
                break;
        }
    }

    // --- Métodos de Leitura e Alteração para Simulação ---

    /// <summary>
    /// Atualiza o estado interno de um sensor com base no valor recebido.
    /// Chamado pelo PortManager.
    /// </summary>
    public void OnSensorChange(string sensorId, bool newValue)
    {
        // Only the flags change here. Unknown IDs are logged and change nothing.
        switch (sensorId)
        {
            case "I0_1": IsPunchDownSensorActive = newValue; break;
            case "I0_2": IsPunchUpSensorActive = newValue; break;
            case "I0_3": IsConveyorRightSensorActive = newValue; break;
            case "I0_4": IsConveyorLeftSensorActive = newValue; break;
            default: Debug.LogWarning($"[Mechanism] ID de sensor desconhecido: '{sensorId}'.", this); break;
        }
    }



    private void InitiateMovePunchDown()
    {
        if (punchRigidbody == null)
        {
            Debug.LogError("[Mechanism] ERRO: Rigidbody do Punch nulo ao tentar mover para baixo. O Punch precisa de um componente Rigidbody.", this);
            return;
        }

        // --- INTEGRAÇÃO HTTP ---
        if (enviarPostsHttpControladoPelaUI && httpPostManager != null)
        {
            // The post is sent on every call, so repeating a command while the punch is already
            // moving down sends another post and restarts the loop.
            httpPostManager.SendPostRequest("down");
        }
        // -----------------------
        StopPunchInternal();
        // StopPunchInternal zeroes the velocity and clears the handle before the new handle is
        // stored. The new loop then sets the velocity on its first frame.
        punchMovementCoroutine = StartCoroutine(RunPunchMovementCoroutine(Vector3.down));
    }

    private void InitiateMovePunchUp()
    {
        if (punchRigidbody == null)
        {
            Debug.LogError("[Mechanism] ERRO: Rigidbody do Punch nulo ao tentar mover para cima. O Punch precisa de um componente Rigidbody.", this);
            return;
        }
        
        // --- INTEGRAÇÃO HTTP ---
        if (enviarPostsHttpControladoPelaUI && httpPostManager != null)
        {
            httpPostManager.SendPostRequest("up");
        }
        // -----------------------
        StopPunchInternal();
        punchMovementCoroutine = StartCoroutine(RunPunchMovementCoroutine(Vector3.up));
    }

    private void InitiateMoveConveyorLeft()
    {
        if (box == null || boxRigidbody == null)
        {
            Debug.LogError("[Mechanism] ERRO: Caixa ou Rigidbody da Caixa nulos ao tentar mover conveyor para a esquerda.", this);
            return;
        }
        // Set to non-kinematic so that assigning its velocity actually moves it.
        if (boxRigidbody.isKinematic) 
        { 
            boxRigidbody.isKinematic = false; 
        }
        
        // --- INTEGRAÇÃO HTTP ---
        if (enviarPostsHttpControladoPelaUI && httpPostManager != null) 
        { 
            httpPostManager.SendPostRequest("left"); 
        }
        // -----------------------
        StopConveyorInternal(); 
        // The direction is sampled once from box.transform.right at the start. If the box turns
        // during the run, it keeps being pushed along the original world direction.
        conveyorMovementCoroutine = StartCoroutine(RunConveyorMovementCoroutine(-box.transform.right, ConveyorCommandDirection.Left));
    }

    private void InitiateMoveConveyorRight()
    {
        if (box == null || boxRigidbody == null)
        {
            Debug.LogError("[Mechanism] ERRO: Caixa ou Rigidbody da Caixa nulos ao tentar mover conveyor para a direita.", this);
            return;
        }
        if (boxRigidbody.isKinematic) 
        { 
            boxRigidbody.isKinematic = false; 
        }
        
        // --- INTEGRAÇÃO HTTP ---
        if (enviarPostsHttpControladoPelaUI && httpPostManager != null)
        {
            httpPostManager.SendPostRequest("right");
        }
        // -----------------------
        StopConveyorInternal(); 
        conveyorMovementCoroutine = StartCoroutine(RunConveyorMovementCoroutine(box.transform.right, ConveyorCommandDirection.Right));
    }


    // --- Métodos de Parar Movimento ---
    public void StopPunch()
    {
        // Posts stop_punch even when no punch run is active.
        if (enviarPostsHttpControladoPelaUI && httpPostManager != null)
        {
            httpPostManager.SendPostRequest("stop_punch");
        }
        StopPunchInternal();
    }

    private void StopPunchInternal()
    {
        if (punchMovementCoroutine != null)
        {
            StopCoroutine(punchMovementCoroutine);
            punchMovementCoroutine = null;
        }
        if (punchRigidbody != null)
        {
            punchRigidbody.linearVelocity = Vector3.zero;
        }
    }

    public void StopConveyor()
    {
        if (enviarPostsHttpControladoPelaUI && httpPostManager != null)
        {
            httpPostManager.SendPostRequest("stop_conveyor");
        }
        StopConveyorInternal();
    }

    private void StopConveyorInternal()
    {
        if (conveyorMovementCoroutine != null)
        {
            StopCoroutine(conveyorMovementCoroutine);
            conveyorMovementCoroutine = null;
        }
        if (boxRigidbody != null) 
        { 
            // Only the horizontal components are zeroed, so a falling box keeps its vertical
            // speed.
            boxRigidbody.linearVelocity = new Vector3(0, boxRigidbody.linearVelocity.y, 0); 
        }
        // Passing None leaves the texture offset where it stopped rather than resetting it.
        UpdateConveyorTextureOffset(ConveyorCommandDirection.None, 0f); 
    }

    // --- Movement Coroutines ---

    private IEnumerator RunPunchMovementCoroutine(Vector3 worldDirection)
    {
        if (punchRigidbody == null) 
        { 
            StopPunchInternal(); 
            yield break; 
        }

        // Example: a punchMoveSpeed of 1 moving down gives (0, -1, 0). The velocity is reapplied
        // every rendered frame, which overrides whatever physics did to it in between.
        Vector3 targetLinearVelocity = worldDirection.normalized * punchMoveSpeed;

        // A do-while is needed here. The first pass runs inside StartCoroutine before the handle
        // is assigned, so a while test would see null and end at once. The condition is first
        // checked after resuming, by which point the handle is set.
        do
        {
             punchRigidbody.linearVelocity = targetLinearVelocity;
             yield return null;
        }
        while (punchMovementCoroutine != null);
    }

    private IEnumerator RunConveyorMovementCoroutine(Vector3 boxTargetDirectionWorld, ConveyorCommandDirection commandForTexture)
    {
        if (boxRigidbody == null) 
        { 
            StopConveyorInternal(); 
            yield break; 
        }

        if (boxRigidbody.isKinematic) 
        { 
            boxRigidbody.isKinematic = false; 
        }

        Vector3 normalizedTargetDirection = boxTargetDirectionWorld.normalized;
        // The scroll speed follows the commanded speed, not the box's real velocity, so the belt
        // keeps scrolling even while the box is unsupported.
        float textureAnimationSpeed = conveyorTargetSpeed;

        do
        {
            // When nothing on the conveyor layers is under the box, its velocity is left to
            // physics for that frame.
            if (CheckIfBoxIsSupportedByConveyor())
            {
                Vector3 desiredHorizontalVelocity = normalizedTargetDirection * conveyorTargetSpeed;

                boxRigidbody.linearVelocity = new Vector3(
                    desiredHorizontalVelocity.x,
                    boxRigidbody.linearVelocity.y,
                    desiredHorizontalVelocity.z
                );
            }
            
            // Scrolling happens only while the renderer is visible. Accessing renderer.material
            // gives this renderer its own material instance.
            if (conveyorRenderer != null && conveyorRenderer.enabled && conveyorRenderer.isVisible && conveyorRenderer.material != null && conveyorRenderer.material.mainTexture != null)
            {
                 UpdateConveyorTextureOffset(commandForTexture, textureAnimationSpeed);
            }

            yield return null;
        }
        while (conveyorMovementCoroutine != null);
    }

    // --- Conveyor Support Detection and Texture ---

    private bool CheckIfBoxIsSupportedByConveyor()
    {
         // Without a collider this always reports unsupported, even if the offset and extents were
         // set by hand.
         if (box == null || boxCollider == null) return false; 

        Vector3 checkCenterWorld = box.transform.TransformPoint(boxSupportCheckOffset);
        Quaternion checkOrientationWorld = box.transform.rotation; 

        // Trigger colliders are ignored. Example: extents.y of 0.5 makes the slab span -0.515 to
        // -0.495 below the pivot, reaching 0.005 into the box, so the box's own collider counts as
        // support if its layer is in the mask.
        return Physics.CheckBox(
            checkCenterWorld,
            boxSupportCheckHalfExtents,
            checkOrientationWorld,
            conveyorSurfaceLayerMask.value,
            QueryTriggerInteraction.Ignore 
        );
    }

    /// <summary>
    /// Scrolls along the texture's V axis: Right lowers offset.y and Left raises it. For example, a
    /// speed of 1 with factor 0.165 and deltaTime 0.02 moves it by 0.0033 per call.
    /// </summary>
    private void UpdateConveyorTextureOffset(ConveyorCommandDirection commandForTexture, float currentAppliedSpeed) 
    {
        if (conveyorRenderer == null || conveyorRenderer.material == null || conveyorRenderer.material.mainTexture == null)
        {
            return;
        }

        Vector2 offset = conveyorRenderer.material.mainTextureOffset;
        float baseOffsetIncrement = currentAppliedSpeed * conveyorTextureScrollFactor;
        float directionMultiplier = 0f;

        if (commandForTexture == ConveyorCommandDirection.Left) 
        { 
            directionMultiplier = -1f; 
        }
        else if (commandForTexture == ConveyorCommandDirection.Right) 
        { 
            directionMultiplier = 1f; 
        }
        
        if (directionMultiplier != 0f)
        {
             offset.y += baseOffsetIncrement * Time.deltaTime * -directionMultiplier; 
             // The C# remainder keeps the sign of the dividend, so a Right run drifts toward -1
             // and wraps back to 0 instead of staying within [0, 1).
             offset.y %= 1f; 
        }

        conveyorRenderer.material.mainTextureOffset = offset;
    }

    // --- Opcional: Visualização de Gizmos ---
    private void OnDrawGizmosSelected()
    {
        // Draws the same slab CheckIfBoxIsSupportedByConveyor tests, with scale 1 to match
        // CheckBox's unscaled half extents. boxCollider is set only in Awake, so nothing is drawn
        // before play starts.
        if (box != null && boxCollider != null && boxSupportCheckHalfExtents != Vector3.zero)
        {
            Gizmos.color = Color.yellow;
            Vector3 checkCenterWorld = box.transform.TransformPoint(boxSupportCheckOffset);
            Matrix4x4 originalMatrix = Gizmos.matrix;
            Gizmos.matrix = Matrix4x4.TRS(checkCenterWorld, box.transform.rotation, Vector3.one);
            Gizmos.DrawWireCube(Vector3.zero, boxSupportCheckHalfExtents * 2f);
            Gizmos.matrix = originalMatrix;
        }
    }

    // --- Métodos Auxiliares Layer Mask ---
    bool IsLayerInMask(int layer, LayerMask layerMask)
    {
        // Tests the layer's bit; for example, layer 3 checks bit value 8.
        return (layerMask.value & (1 << layer)) > 0;
    }

    string LayerMaskToString(LayerMask layerMask)
    {
        // Collects the names of every set bit across all 32 layers, separated by commas. An empty
        // mask returns "Nothing".
        string names = "";
        for (int i = 0; i < 32; ++i)
        {
            int shifted = 1 << i;
            if ((layerMask & shifted) != 0)
            {
                if (names != "") names += ", ";
                names += LayerMask.LayerToName(i);
            }
        }
        return names == "" ? "Nothing" : names;
    }
}
