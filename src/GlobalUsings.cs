// Build shim: scripts that import both UnityEngine and Photon mean the engine's MonoBehaviour when they write it
// unqualified; an alias takes precedence over the two imported names.
global using MonoBehaviour = UnityEngine.MonoBehaviour;
