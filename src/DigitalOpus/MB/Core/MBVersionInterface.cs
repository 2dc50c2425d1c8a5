/*
 * Wraps UnityEngine calls behind a single interface: game object activation, scene object queries,
 * mesh clearing, UV3 and UV4 access, lightmap tiling, bones, mesh optimisation, blend shape frames
 * and mesh index format. It also reports version information as a string and as major and minor
 * integers.
 */
using UnityEngine;

namespace DigitalOpus.MB.Core {
    public interface MBVersionInterface
    {
        //environment
        string version();
        /// <summary>
        /// The major and minor version parts as integers.
        /// </summary>
        int GetMajorVersion();
        int GetMinorVersion();

        //unity
        bool GetActive(GameObject go);
        void SetActive(GameObject go, bool isActive);
        void SetActiveRecursively(GameObject go, bool isActive);
        /// <summary>
        /// Object here resolves to UnityEngine.Object, because the file imports UnityEngine but not
        /// System.
        /// </summary>
        Object[] FindSceneObjectsOfType(System.Type t);

        //meshes
        bool IsRunningAndMeshNotReadWriteable(Mesh m);
        /// <summary>
        /// get3 chooses which of the two extra UV channels is read, and the log level is passed in
        /// by the caller.
        /// </summary>
        Vector2[] GetMeshUV3orUV4(Mesh m, bool get3, MB2_LogLevel LOG_LEVEL);
        void MeshClear(Mesh m, bool t);
        void MeshAssignUV3(Mesh m, Vector2[] uv3s);
        void MeshAssignUV4(Mesh m, Vector2[] uv4s);
        Vector4 GetLightmapTilingOffset(Renderer r);
        Transform[] GetBones(Renderer r);
        void OptimizeMesh(Mesh m);
        int GetBlendShapeFrameCount(Mesh m, int shapeIndex);
        float GetBlendShapeFrameWeight(Mesh m, int shapeIndex, int frameIndex);
        /// <summary>
        /// vs, ns and ts are arrays supplied by the caller, one each for the frame's vertices,
        /// normals and tangents.
        /// </summary>
        void GetBlendShapeFrameVertices(Mesh m, int shapeIndex, int frameIndex, Vector3[] vs, Vector3[] ns, Vector3[] ts);
        void ClearBlendShapes(Mesh m);
        void AddBlendShapeFrame(Mesh m, string nm, float wt, Vector3[] vs, Vector3[] ns, Vector3[] ts);
        int MaxMeshVertexCount();
        void SetMeshIndexFormatAndClearMesh(Mesh m, int numVerts, bool vertices, bool justClearTriangles);
    }
}
