/*
 * Draws a small production chain around one item: a main node with up to two nodes above it and
 * two below. For a BuildingData, the upper slots show its first two input resources and the lower
 * slots its first two outputs. For a ResourceData, they show the first two buildings that produce
 * it and the first two that use it, looked up in ResourceBuildingDatabase. SetUp resets every slot
 * before filling them, so slots from a previous item never linger. Hide turns all five slots off.
 * Outer nodes call SetUp again when clicked, which lets the player walk along the chain.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SimpleChainViewer : MonoBehaviour
{
    public GameObject MainNode;
    public GameObject ExternalNodeUp1;
    public GameObject ExternalNodeUp2;
    public GameObject ExternalNodeDown1;
    public GameObject ExternalNodeDown2;

    public void Hide() {
        MainNode.SetActive(false);
        ExternalNodeUp1.SetActive(false);
        ExternalNodeUp2.SetActive(false);
        ExternalNodeDown1.SetActive(false);
        ExternalNodeDown2.SetActive(false);
    }

    /// <summary>
    /// Takes object so that a node's stored data can be passed straight back in. Data of any other
    /// type leaves the main node active, still showing whatever it displayed last.
    /// </summary>
    public void SetUp(object nodeData)
    {

        // Start by showing the main node and hiding all external nodes
        MainNode.SetActive(true);
        ExternalNodeUp1.SetActive(false);
        ExternalNodeUp2.SetActive(false);
        ExternalNodeDown1.SetActive(false);
        ExternalNodeDown2.SetActive(false);

        BuildingData castType = nodeData as BuildingData;
        if (castType != null)
        {
            MainNode.GetComponent<SimpleChainViewerMainNode>().SetUp(nodeData);

            // Setting Inputs
            if (castType.inputResources.Length > 0 && castType.inputResources[0] != null)
            {
                // Each slot checks both the array length and a null entry, so a building with one
                // input shows only Up1. Any input beyond the second is never displayed.
                ExternalNodeUp1.SetActive(true);
                ExternalNodeUp1.GetComponent<SimpleChainViewerNode>().SetUp(castType.inputResources[0]);
            }

            if (castType.inputResources.Length > 1 && castType.inputResources[1] != null)
            {
                ExternalNodeUp2.SetActive(true);
                ExternalNodeUp2.GetComponent<SimpleChainViewerNode>().SetUp(castType.inputResources[1]);
            }

            // Setting Outputs
            if (castType.outputResources.Length > 0 && castType.outputResources[0] != null)
            {
                ExternalNodeDown1.SetActive(true);
                ExternalNodeDown1.GetComponent<SimpleChainViewerNode>().SetUp(castType.outputResources[0]);
            }

            if (castType.outputResources.Length > 1 && castType.outputResources[1] != null)
            {
                ExternalNodeDown2.SetActive(true);
                ExternalNodeDown2.GetComponent<SimpleChainViewerNode>().SetUp(castType.outputResources[1]);
            }
        }

        // A resource with no entry in either database dictionary shows only its main node.
        ResourceData resourceCastType = nodeData as ResourceData;
        if (resourceCastType != null)
        {
            MainNode.GetComponent<SimpleChainViewerMainNode>().SetUp(nodeData);

            // Buildings that generate this resource
            if (ResourceBuildingDatabase.Instance.buildingsGeneratingResource.TryGetValue(resourceCastType, out var producingBuildings))
            {
                // Setting up the 2 slots (if possibles)
                if (producingBuildings.Count > 0)
                {
                    ExternalNodeUp1.SetActive(true);
                    // The list is read in order, so with three producers only the first two
                    // appear.
                    ExternalNodeUp1.GetComponent<SimpleChainViewerNode>().SetUp(producingBuildings[0]);
                }

                if (producingBuildings.Count > 1)
                {
                    ExternalNodeUp2.SetActive(true);
                    ExternalNodeUp2.GetComponent<SimpleChainViewerNode>().SetUp(producingBuildings[1]);
                }
            }

            // Buildings that use this resource
            if (ResourceBuildingDatabase.Instance.buildingsUsingResource.TryGetValue(resourceCastType, out var usingBuildings))
            {
                // Setting up the 2 slots (if possibles)
                if (usingBuildings.Count > 0)
                {
                    // Usage mirrors production: the first two consuming buildings fill the lower
                    // slots, and an empty list leaves both slots hidden.
                    ExternalNodeDown1.SetActive(true);
                    ExternalNodeDown1.GetComponent<SimpleChainViewerNode>().SetUp(usingBuildings[0]);
                }

                if (usingBuildings.Count > 1)
                {
                    ExternalNodeDown2.SetActive(true);
                    ExternalNodeDown2.GetComponent<SimpleChainViewerNode>().SetUp(usingBuildings[1]);
                }
            }

            
        }
    }
}
