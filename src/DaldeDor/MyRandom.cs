/*
 * Generates pseudo-random integers with a Lehmer generator (multiplier a = 48271, modulus m =
 * 2^31-1), stepped by Schrage's method so the product never overflows an int. The static helpers
 * all share one instance, seeded from the current millisecond (0..999).
 */
using System;
using LitJson;
using SLua;

namespace DaldeDor{
[CustomLuaClass]
public class MyRandom{
    public int seed;
    private int a = 48271;
    private int m = 2147483647;
    private int r = 3399;
    private int q = 44488;
    static MyRandom staticRnd = new MyRandom(DateTime.Now.Millisecond);
    public MyRandom(int initSeed){
        seed = initSeed % 1000;
    }

    public static int Rand(int maxNum){
        return staticRnd.Next(maxNum);
    }

    public static int Rand100(){
        return staticRnd.Next100();
    }

    public static int Rand(int minNum, int maxNum){
        return staticRnd.Next(minNum, maxNum);
    }

    public int Next(int maxNum){
        if(maxNum > 0){
            // Schrage step: q = m / a and r = m % a, so seed*a mod m is formed without overflow,
            // and a negative result wraps by adding m.
            if((seed=(seed%q)*a-(seed/q)*r)<0) seed+=m;
            if(seed<1) seed=m-1;
            // Maps seed 1..m-1 onto 0..maxNum-1; e.g. seed 5 and maxNum 3 give (5-1) % 3 = 1.
            return (seed-1)%maxNum;
        }
        return 0;
    }

    public int Next100(){
        return Next(100);
    }

    public int Next(int minNum, int maxNum){
        // The result lies in [minNum, maxNum), and maxNum itself is never returned.
        return minNum + Next(maxNum-minNum);
    }

    public int NextNot(int notVal, int maxNum){
        while(true){
            int v = Next(maxNum);
            if(v != notVal){
                return v;
            }
        }
    }

    public void TestNext(int times, int maxNum){
        int[] al = new int[maxNum];
        for(int i=0; i<times; i++){
            int v = Next(maxNum);
            al[v]++;
        }
        for(int n=0; n<maxNum; n++){
            // Deviation is in thousandths of the expected count times/maxNum.
            Console.WriteLine("num {0} times {1} Deviation {2}", n.ToString("D3"), al[n].ToString("D5"), 1000*(al[n]-times/maxNum)/(times/maxNum));
        }
    }
}

}
