/*
 * Finds a descendant Transform by name, searching deeper levels only when no direct child matches.
 */
using UnityEngine;

public static class Util
{
        /// <summary>
        /// 재귀호출로 자식 하이어라이크를 뒤짐
        /// </summary>
        /// <param name="target">뒤질 대상(Transform이 있는 오브젝트)</param>
        /// <param name="_name">찾으려는 이름</param>
        /// <returns></returns>
        public static Transform FindChild( Transform target, string _name )
        {
                // Transform.Find checks direct children only and treats a slash as a path
                // separator. On a miss, each child's subtree is searched in order, so a match
                // under an earlier child wins over a shallower one under a later child; the result
                // is null if nothing matches.
                Transform ret = target.Find( _name );

                if( ret == null )
                {
                        int count = target.childCount;
                        for( int i = 0; i < count; ++i )
                        {
                                Transform child = target.GetChild( i );

                                Transform result = FindChild( child, _name );
                                if( result != null )
                                {
                                        return result;
                                }
                        }
                }

                return ret;
        }
}
