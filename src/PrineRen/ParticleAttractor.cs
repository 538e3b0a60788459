/*
 * Pulls nearby particles of one particle system toward each other every LateUpdate, with a weaker
 * push at short range so they clump without collapsing. It reads all live particles, sums an
 * offset for each pair within attractionRadius, caps each particle's offset and writes the moved
 * positions back. The work grows with the square of the particle count.
 */
using UnityEngine;

namespace PrineRen
{
    public class ParticleAttractor : MonoBehaviour
    {
        [Header("粒子系统")]
        public ParticleSystem particleSystem;

        // 用于存储粒子数据的数组
        private ParticleSystem.Particle[] m_Particles;
        // 粒子系统组件缓存
        private ParticleSystem m_TargetParticleSystem;

        [Header("吸引力参数")]
        [Tooltip("粒子间产生吸引力的最大距离")]
        public float attractionRadius = 1.5f;

        [Tooltip("吸引力强度（正值吸引）")]
        public float attractionStrength = 2.0f;

        [Tooltip("为防止粒子重叠，添加的排斥力强度（可选）")]
        public float repulsionStrength = 0.5f;

        [Header("性能")]
        [Tooltip("粒子数组初始容量，应大于最大粒子数")]
        public int particleArraySize = 300;

        // 属性：获取目标粒子系统
        private ParticleSystem TargetParticleSystem
        {
            // Resolved lazily: the assigned particleSystem is used first, otherwise one on the
            // same GameObject. The simulation space is forced to world on every access, so
            // positions read and written share one space.
            get
            {
                // 延迟初始化：如果缓存为空，则尝试获取组件
                if (m_TargetParticleSystem == null)
                {
                    // 优先使用自身的粒子系统
                    if (particleSystem != null)
                        m_TargetParticleSystem = particleSystem;
                    else
                        m_TargetParticleSystem = GetComponent<ParticleSystem>();
                }

                // 确保粒子系统设置为世界坐标模式！
                if (m_TargetParticleSystem != null)
                {
                    var main = m_TargetParticleSystem.main;
                    main.simulationSpace = ParticleSystemSimulationSpace.World; // 关键设置！
                }
                return m_TargetParticleSystem;
            }
        }

        void Start()
        {
            // In edit mode, or with no particle system, the array is never made, and LateUpdate
            // returns on the same checks before using it.
            if (!Application.isPlaying) return;

            // 初始化粒子数组
            if (TargetParticleSystem == null)
            {
                Debug.LogError("未找到 ParticleSystem！");
            }
            else
                m_Particles = new ParticleSystem.Particle[particleArraySize];
        }

        void LateUpdate()
        {
            if (!Application.isPlaying || TargetParticleSystem == null) return;

            // 如果粒子系统未运行或暂停，则跳过模拟
            if (!TargetParticleSystem.isPlaying) return;

            // 1. 获取当前所有粒子
            int numParticlesAlive = TargetParticleSystem.GetParticles(m_Particles);
            if (numParticlesAlive < 2) return; // 小于2个粒子，无需计算

            // 确保数组容量足够
            // GetParticles fills at most the array, so a full array may hold back more particles.
            if (numParticlesAlive >= m_Particles.Length)
            {
                // For example, with all 300 slots full the array grows to 600 and the particles
                // are read again.
                m_Particles = new ParticleSystem.Particle[numParticlesAlive * 2];
                numParticlesAlive = TargetParticleSystem.GetParticles(m_Particles);
            }

            // 2. 缓存粒子位置（避免频繁访问结构体）
            Vector3[] positions = new Vector3[numParticlesAlive];
            for (int i = 0; i < numParticlesAlive; i++)
            {
                positions[i] = m_Particles[i].position;
            }

            // 3. 计算每对粒子间的吸引力
            Vector3[] velocityOffsets = new Vector3[numParticlesAlive];
            for (int i = 0; i < numParticlesAlive; i++)
            {
                // Each pair is visited once, with j > i, and both particles get equal and opposite
                // offsets.
                for (int j = i + 1; j < numParticlesAlive; j++)
                {
                    // 计算粒子 j 相对于粒子 i 的方向和距离
                    Vector3 direction = positions[j] - positions[i];
                    float distance = direction.magnitude;

                    // 只对在半径内且距离不为0的粒子施加力
                    if (distance < attractionRadius && distance > 0.001f)
                    {
                        // 计算力的大小（距离越近，力越强）
                        float forceMagnitude = attractionStrength * (1f - (distance / attractionRadius));

                        // 计算归一化的方向向量
                        Vector3 forceDirection = direction.normalized;

                        // 施加吸引力（吸引）
                        velocityOffsets[i] += forceDirection * forceMagnitude * Time.deltaTime;
                        velocityOffsets[j] -= forceDirection * forceMagnitude * Time.deltaTime; // 反作用力

                        // 可选：施加极小的排斥力防止过度重叠
                        if (repulsionStrength > 0 && distance < attractionRadius * 0.5f)
                        {
                            // With attractionRadius 1.5 and strengths 2 and 0.5, at distance 0.3
                            // the pull is 2 × (1 − 0.2) = 1.6 and the push is 0.5 × (1 − 0.4) =
                            // 0.3, a net pull of 1.3 times Time.deltaTime; from 0.75 up only the
                            // pull acts.
                            float repulsionMagnitude = repulsionStrength * (1f - (distance / (attractionRadius * 0.5f)));
                            velocityOffsets[i] -= forceDirection * repulsionMagnitude * Time.deltaTime;
                            velocityOffsets[j] += forceDirection * repulsionMagnitude * Time.deltaTime;
                        }
                    }
                }
            }

            // 4. 将计算出的速度偏移应用到粒子上
            float appliedScale = 0.95f; // 可以整体调整力度
            for (int i = 0; i < numParticlesAlive; i++)
            {
                ParticleSystem.Particle particle= m_Particles[i];

                // 相当于一个微小的速度增量
                float maxOffset = 0.2f;
                // Offsets are added to position, not velocity. Capping at 0.2 and then scaling by
                // 0.95 limits each particle to 0.19 units of movement per frame.
                if (velocityOffsets[i].magnitude > maxOffset)
                {
                    velocityOffsets[i] = velocityOffsets[i].normalized * maxOffset;
                }
                particle.position += velocityOffsets[i] * appliedScale;

                m_Particles[i]=particle;
            }

            // 5. 将更新后的粒子数据写回系统
            TargetParticleSystem.SetParticles(m_Particles, numParticlesAlive);
        }
    }
}
