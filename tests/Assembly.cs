using Xunit;

// les pages et le modèle gardent des valeurs statiques (assemblée locale, filtres sauvés)
[assembly: CollectionBehavior(DisableTestParallelization = true)]
