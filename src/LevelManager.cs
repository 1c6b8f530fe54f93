/*
 * Owns the level list, instantiates each level's prefab from Resources as a child of this object,
 * and fades the level's title in and out. Also handles the restart (R) and quit (Escape) keys.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelManager : MonoBehaviour {

    /// <summary>
    /// One level entry: its display title and the prefab name looked up under Levels in Resources.
    /// </summary>
    [System.Serializable]
    public class Level
    {
        public string Name;
        public string Map;
    }

    public List<Level> Levels;
    public Text Titletext;
    private float m_titleTimer;
    private GameObject m_currentLevel;
    private int m_currentLevelIndex;

    private void Start()
    {
        // Starts at -1, so the first LoadNextLevel call lands on index 0.
        m_currentLevelIndex = -1;
        Titletext.text = string.Empty;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            // Restarting goes through Kill, so the death sound and effect play before the reload.
            var paperguy = FindObjectOfType<PaperguyLogic>();
            if (paperguy != null)
            {
                paperguy.Kill();
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }

        m_titleTimer += Time.deltaTime;

        // Title fades in over the first second, holds until four seconds, then fades out over one
        // more. For example, at 4.25 s alpha is 0.75.
        if (m_titleTimer < 1.0f)
        {
            float alpha = m_titleTimer;
            Titletext.color = new Color(1.0f, 1.0f, 1.0f, alpha);
        }
        else if (m_titleTimer > 4.0f)
        {
            float alpha = 1.0f - Mathf.Clamp01(m_titleTimer - 4.0f);
            Titletext.color = new Color(1.0f, 1.0f, 1.0f, alpha);
        }

    }

    private void LoadLevel(int _levelIndex)
    {
        if (m_currentLevel != null)
        {
            Destroy(m_currentLevel);
        }

        // Reset makes the camera search again for a player or an entrance in the new level.
        Camera.main.GetComponent<Followey>().Reset();

        var levelObj = Resources.Load<GameObject>("Levels/" + Levels[_levelIndex].Map);
        m_currentLevel = Instantiate(levelObj, Vector3.zero, Quaternion.identity);
        m_currentLevel.transform.parent = transform;
        m_titleTimer = 0.0f;
        Titletext.text = Levels[_levelIndex].Name;
    }

    public void Restart()
    {
        LoadLevel(m_currentLevelIndex);
    }

    public void LoadNextLevel()
    {
        ++m_currentLevelIndex;

        // Past the last level nothing loads, but the index still grows.
        if (m_currentLevelIndex < Levels.Count)
        {
            LoadLevel(m_currentLevelIndex);
        }
    }
}
