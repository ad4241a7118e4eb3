/*
 * Publishes itself in a static field, shows the wave number, punches the text's scale and reloads
 * the current scene.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game
{
public class UIManager : MonoBehaviour
{
    public static UIManager Singleton;

    [SerializeField] private TMP_Text _waveText;

    void Awake()
    {
        Singleton = this;
        UpdateWaveCounter(0);
    }

    public void Punch()
    {
        DOTween.Kill(_waveText.transform);
        _waveText.transform.localScale = Vector3.one;
        _waveText.transform.DOPunchScale(Vector3.one * 2, 0.2f, 10);
    }

    public void UpdateWaveCounter(int newWaveCount)
    {
        _waveText.text = $"Wave {newWaveCount}";
    }

    public void ReloadGame()
    {
        Time.timeScale = 1.0f;
        // timeScale survives scene loads, so it is reset first in case the game was paused.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
}
}
