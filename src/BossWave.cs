/*
 * Abstract wave that carries a boss configuration, which the wave manager assigns per level before
 * launch.
 */
using UnityEngine;

public abstract class BossWave : Wave {
    BossWaveConfig          bossWaveConfig;

    public BossWaveConfig WaveConfig {
        get {
            return bossWaveConfig;
        }
        set {
            bossWaveConfig    = value;
        }
    }
}
