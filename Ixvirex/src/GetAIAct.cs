/*
 * AI decision contract: two methods pick a string using the act table, all tanks, the AI and two
 * scores, one from PlayerReports and one from BattleData; the third picks a target Tank from aggro
 * values.
 */
using System.Collections.Generic;

public interface GetAIAct
{
    string GetPattern_Judge(Dictionary<string, AIAct2Element> actList,
                            IList<PlayerReport> reports,
                            List<Tank> allTanks,
                            TankAI ai,
                            int mScore,
                            int eScore);

    string GetPattern_Clinet(Dictionary<string, AIAct2Element> actList,
                             List<BattleData> battleData,
                             List<Tank> allTanks,
                             TankAI ai,
                             int mScore,
                             int eScore);

    Tank GetTargetTank(Dictionary<Tank, float> aggroTanks,
                       List<Tank> allTanks,
                       TankAI ai);
}
