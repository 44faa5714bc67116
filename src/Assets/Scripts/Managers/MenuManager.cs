/*
 * The Escape key shows or hides a set of menu objects together, and menu buttons can quit the app
 * or reload the current scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static GameManager;

public class MenuManager : MonoBehaviour
{
    public static MenuManager Instance { get; private set; }

    public List<GameObject> GameObjectsToActivate;

    public GameState previousGamestate;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // If any object in the set is active, pressing Escape hides all of them; only when
            // none is active does it show them all.
            if (GameObjectsToActivate.Any(go => go.activeSelf))
            {
                Hide();
            }
            else
            {
                Display();
            }
        }
    }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    public void Display()
    {
        foreach (GameObject go in GameObjectsToActivate)
        {
            go.SetActive(true);
        }
    }

    public void Hide()
    {
        foreach (GameObject go in GameObjectsToActivate)
        {
            go.SetActive(false);
        }
    }    

    public void ExitGame()
    {
        Application.Quit();
    }

    public void RestartGame()
    {
        // Reloads the active scene by its name, which starts a new run.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
