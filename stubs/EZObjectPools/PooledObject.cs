// Stand-in for EZ Object Pools' marker on pooled copies (EZObjectPools.PooledObject).
using UnityEngine;

namespace EZObjectPools
{
    // On every copy a pool makes; ParentPool is the pool it returns to (by deactivating).
    public class PooledObject : MonoBehaviour
    {
        public EZObjectPool ParentPool;
    }
}
