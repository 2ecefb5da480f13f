/*
 * Generates a repeatable pseudo-random sequence from a 48-bit linear congruential state. Next
 * advances the state and returns its top bits, NextInt and NextDouble build their results from
 * those bits, and GetRandNum reports how many doubles have been drawn.
 */
using System;

[Serializable]
public class BJRandom
{
    /// <summary>
    /// 记录随机数产生的次数
    /// </summary>
    protected int count;

    /// <summary>
    /// 记录当前种子
    /// </summary>
    private ulong seed;

    /// <summary>
    /// 构造方法,随机数种子
    /// </summary>
    /// <param name="seed">随机数种子</param>
    public BJRandom(ulong seed)
    {
        this.count = 0;
        // XORs the seed with the multiplier and keeps only the low 48 bits, so equal seeds always
        // replay the same sequence.
        this.seed = (seed ^ 0x5DEECE66DL) & ((1L << 48) - 1);
    }

    /// <summary>
    /// 返回0到n之间的随机整数
    /// </summary>
    /// <param name="n">最大值</param>
    /// <returns>返回0到n之间的随机整数</returns>
    public int NextInt(int n)
    {
        if (n <= 0)
            throw new System.ArgumentException("n must be positive");

        int m = n;
        // m & -m equals m only for powers of two. For example, n = 8 scales a 31-bit value by 8
        // and keeps its top 3 bits.
        if ((m & -m) == m)
            return (int)((m * (long)this.Next(31)) >> 31);

        long bits, val;
        do
        {
            bits = Next(31);
            val = bits % (uint)m;
        } while (bits - val + (m - 1) < 0);

        return (int)val;
    }

    public int GetRandNum()
    {
        return count;
    }

    /// <summary>
    /// 返回0到1之间的随机数,以浮点数表示
    /// </summary>
    /// <returns>返回0到1之间的随机数以浮点数表示</returns>
    public double NextDouble()
    {
        // Joins 26 and 27 bits into a 53-bit integer and divides it by 2^53, giving a value in [0,
        // 1).
        double result = (((long)(Next(26)) << 27) + Next(27)) / (double)(1L << 53);
        // Only NextDouble increments count; NextInt calls do not.
        count++;
        return result;
    }

    protected uint Next(int bits)
    {
        seed = (seed * 0x5DEECE66DL + 0xBL) & ((1L << 48) - 1);
        return (uint)(seed >> (48 - bits));
    }
}
