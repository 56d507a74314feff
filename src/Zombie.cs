/*
 * A Unity MonoBehaviour whose Start and Update bodies are empty, so it adds no behaviour.
 */
using UnityEngine;

public class Zombie : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
