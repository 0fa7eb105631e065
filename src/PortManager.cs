/*
 * Keeps the last value written for four sensor IDs and four actuator IDs, and passes every write
 * on to the Mechanism found in Awake, which records or acts on it. The Get methods read back only
 * the stored copies. Unknown IDs are logged and not stored, but are still forwarded, and Mechanism
 * logs them a second time.
 */
using TMPro;
using UnityEngine;

public class PortManager : MonoBehaviour
{
    [SerializeField] private TMP_Text sensorText;
    [SerializeField] private TMP_Text atuatorText;

    /// <summary>
    /// Each starts false and changes only through SetSensorValue or SetActuatorValue.
    /// </summary>
    private bool I0_1;
    private bool I0_2;
    private bool I0_3;
    private bool I0_4;
    private bool Q1_4;
    private bool Q1_5;
    private bool Q1_6;
    private bool Q1_7;

  
    private Mechanism mechanism;
    private bool isAutomatic = false;
    void Awake()
    {
        // Resolved once here and then used by every Set call.
        mechanism = FindAnyObjectByType<Mechanism>();
    }

    public void SetSensorValue(string sensorName, bool value)
    {

        switch (sensorName)
        {
            case "I0_1":
                I0_1 = value;
                break;
            case "I0_2":
                I0_2 = value;
                break;
            case "I0_3":
                I0_3 = value;
                break;
            case "I0_4":
                I0_4 = value;
                break;
            default:
                Debug.LogWarning("Sensor not found: " + sensorName);
                break;
        }

        mechanism.OnSensorChange(sensorName, value);

    }

    public void SetActuatorValue(string actuatorName, bool value)
    {

        switch (actuatorName)
        {
            case "Q1_4":
                Q1_4 = value;
                break;
            case "Q1_5":
                Q1_5 = value;
                break;
            case "Q1_6":
                Q1_6 = value;
                break;
            case "Q1_7":
                Q1_7 = value;
                break;
            default:
                Debug.LogWarning("Actuator not found: " + actuatorName);
                break;
        }

        // The value is forwarded after it is stored even when unchanged, so writing true twice to
        // Q1_4 restarts the downward punch run and can send a second post.
        mechanism.OnActuatorChange(actuatorName, value);
    }

    public bool GetSensorValue (string sensorName) 
    {
        // Unknown IDs return false, the same as an unset known ID, so callers can tell them apart
        // only through the log.
        switch (sensorName)
        {
            case "I0_1":
                return I0_1;
            case "I0_2":
                return I0_2;
            case "I0_3":
                return I0_3;
            case "I0_4":
                return I0_4;
            default:
                Debug.LogWarning($"[PortManager] Tentativa de ler sensor desconhecido: {sensorName}");
                return false; 
        }
    }

    public bool GetActuatorValue(string actuatorName)
    {
        switch (actuatorName)
        {
            case "Q1_4":
                return Q1_4;
            case "Q1_5":
                return Q1_5;
            case "Q1_6":
                return Q1_6;
            case "Q1_7":
                return Q1_7;
            default:
                Debug.LogWarning($"[PortManager] Tentativa de ler atuador desconhecido: {actuatorName}");
                return false; 
        }
    }
}
