/*
 * Owns the player's artifact list and keeps the icon panel and the tax reduction in step with it.
 * AddArtifact and RemoveArtifact change the list, ask TurnManager to recompute the persistent tax
 * reduction, and then rebuild every icon. BuildContext folds all owned effects, in list order,
 * into a fresh ArtifactContext. FlashArtifacts highlights icons by id. Offers come from
 * GetUnownedArtifacts, which filters the database against the owned list by reference.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ArtifactManager : MonoBehaviour
{
    [Header("UI")]
    [SerializeField] private Transform panelArtifactList;
    [SerializeField] private GameObject prefabArtifactUIIconDisplay;
    
    /// <summary>
    /// Serialized, so any entries set in the inspector are owned from the start; other code sees it
    /// only through the read-only OwnedArtifacts.
    /// </summary>
    [SerializeField] private List<ArtifactData> ownedArtifacts = new();
    public IReadOnlyList<ArtifactData> OwnedArtifacts => ownedArtifacts;
    
    /// <summary>
    /// Rebuilt by RefreshUI and keyed by id, so if two owned assets share an id, only the later
    /// icon is kept here.
    /// </summary>
    private readonly Dictionary<ArtifactId, ArtifactUIIconDisplay> _iconsById = new();
    
    public static ArtifactManager Instance { get; private set; }
    
    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        
        Instance = this;
    }
    
    /// <summary>
    /// Effects run in list order. Setter-style effects overwrite, so the later of two assets
    /// writing the same field wins, while multiplier effects compound: 1 × 1.5 × 2 = 3.
    /// </summary>
    public void ApplyAll(ArtifactContext ctx)
    {
        if (ctx == null) return;

        foreach (var artifact in ownedArtifacts)
        {
            if (artifact == null) continue;
            if (artifact.Effect == null) continue;

            artifact.Effect.Apply(artifact, ctx);
        }
    }

    /// <summary>
    /// Each call starts from ArtifactContext's defaults, so effects never accumulate across calls.
    /// </summary>
    public ArtifactContext BuildContext()
    {
        var ctx = new ArtifactContext();
        ApplyAll(ctx);
        return ctx;
    }


    private void Start()
    {
        RefreshUI();
    }

    public void AddArtifact(ArtifactData artifactData)
    {
        ownedArtifacts.Add(artifactData);
        // The tax reduction is recomputed before the icons are rebuilt, on every successful
        // change.
        TurnManager.Instance.RecomputePersistentTaxReductionFromArtifacts();
        RefreshUI();
    }
    
    public void RemoveArtifact(ArtifactData artifactData)
    {
        if (artifactData == null) return;

        // Remove returns false for an asset that is not in the list, which skips both the
        // recompute and the rebuild.
        if (ownedArtifacts.Remove(artifactData))
        {
            TurnManager.Instance.RecomputePersistentTaxReductionFromArtifacts();
            RefreshUI();
        }
    }

    private void RefreshUI()
    {
        _iconsById.Clear();
        // Supprimer les anciens UI
        for (int i = panelArtifactList.childCount - 1; i >= 0; i--)
        {
            // Destroy is deferred to the end of the frame, so the old icons linger until then next
            // to the newly created ones.
            Destroy(panelArtifactList.GetChild(i).gameObject);
        }

        // Recréer un UI par artifact
        foreach (ArtifactData artifact in ownedArtifacts)
        {
            var go = Instantiate(prefabArtifactUIIconDisplay, panelArtifactList);
            var icon = go.GetComponent<ArtifactUIIconDisplay>();
            
            icon.SetUp(artifact);
            _iconsById[artifact.id] = icon;
        }
    }
    
    /// <summary>
    /// Icons whose id is in usedIds are highlighted for 2 seconds and all others are reset; a null
    /// or empty collection resets every icon.
    /// </summary>
    public void FlashArtifacts(ICollection<ArtifactId> usedIds)
    {
        // Reset tout
        var icons = _iconsById.Values;
        if (usedIds == null || usedIds.Count == 0)
        {
            foreach (var icon in icons)
                icon?.ResetVisual();
            return;
        }

        foreach (var icon in icons)
        {
            if (icon == null || icon.Data == null) continue;

            if (usedIds.Contains(icon.Data.id))
                icon.HighlightForSeconds(2f);
            else
                icon.ResetVisual();
        }
    }
    
    public List<ArtifactData> GetUnownedArtifacts()
    {
        var list = ArtifactsDatabase.Instance.artifacts;
        
        if (list == null || list.Count == 0)
            return new List<ArtifactData>();

        // Debug des artefacts
        foreach (var artifact in list)
        {
            if (artifact == null)
            {
                Debug.Log(" - NULL artifact");
                continue;
            }

            Debug.Log($" - {artifact.displayName} | ID: {artifact.name} | Rarity: {artifact.rarity} | Desc: {artifact.description}");
        }

        // Filtre ceux non possédés
        return list
            .Where(a => a != null && !ownedArtifacts.Contains(a))
            .ToList();
    }
    public void GiveRandomArtifact()
    {
        // Does nothing when every non-null database artifact is already owned.
        List<ArtifactData> candidates = GetUnownedArtifacts();
        if (candidates.Count == 0)
            return; // tous les artefacts sont déjà possédés
        
        int idx = GameRng.Next(candidates.Count);
        ArtifactData chosen = candidates[idx];
        AddArtifact(chosen);
    }
    
    /// <summary>
    /// Tire au hasard 'count' artefacts non possédés (ou moins s'il n'y en a pas assez).
    /// </summary>
    public List<ArtifactData> DrawUnownedArtifacts(int count)
    {
        List<ArtifactData> candidates = GetUnownedArtifacts();
        if (candidates.Count == 0)
            return new List<ArtifactData>();

        // si on en demande plus que dispo, on renvoie tout
        if (count >= candidates.Count)
            return new List<ArtifactData>(candidates);

        // Mélange pour tirer sans remise
        for (int i = 0; i < candidates.Count; i++)
        {
            int randomIndex = GameRng.Next(candidates.Count);
            (candidates[i], candidates[randomIndex]) = (candidates[randomIndex], candidates[i]);
        }

        return candidates.Take(count).ToList();
    }
}
