// Stand-ins for two VoxelBusters namespaces that src imports but uses nothing from; each placeholder
// type only makes its namespace exist for `using` across assemblies.
namespace VoxelBusters.AssetStoreProductUtility { internal class Placeholder { } }
namespace VoxelBusters.NativePlugins.Internal { internal class Placeholder { } }
