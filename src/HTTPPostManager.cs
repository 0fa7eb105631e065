using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

/// <summary>
/// Sends a skill name as a query parameter in a fire-and-forget POST to a device on port 80.
/// </summary>
public class HTTPPostManager : MonoBehaviour
{
    [SerializeField]
    private string ipAddress = "192.168.1.20";

    // Método para ser chamado para fazer o POST com a skill
    public void SendPostRequest(string skill)
    {
        // The coroutine runs on this component, so disabling or destroying it drops requests still
        // in flight.
        StartCoroutine(PostRequestCoroutine(skill));
    }

    // Coroutine para realizar o POST
    private IEnumerator PostRequestCoroutine(string skill)
    {
        string urlWithParams = "http://" + ipAddress +":80/skills?skill=" + System.Uri.EscapeDataString(skill);

        using UnityWebRequest request = new UnityWebRequest(urlWithParams, UnityWebRequest.kHttpVerbPOST);


        // Enviar a requisição e aguardar a resposta
        yield return request.SendWebRequest();

        // Verificar se houve algum erro
        if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
        {
            // Only failures are reported. A successful response is not read.
            Debug.LogError("Erro: " + request.error);
        }
    }
}
