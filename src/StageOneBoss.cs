/*
 * Defines a MonoBehaviour whose Start and Update are empty.
 */
using UnityEngine;

public class StageOneBoss : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
