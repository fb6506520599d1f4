-- Rows for the example: firm 1, Thursday 10 December 2026.

-- Excess collateral / call auction breakup
delete from cm_sett_mst; delete from cm_cmbill_mst; delete from cm_bill_det;
delete from fo_sett_mst; delete from fo_cmbill_mst; delete from fo_bill_det;
delete from client_brok_det; delete from personalmar_hist_mst; delete from mrgemployee.collat_reduc_stmt;
delete from materialized_col; delete from client_mst;
insert into cm_sett_mst values ('2026235', 'N', 'NN');
insert into cm_cmbill_mst values ('CM0001', 1, '10/12/2026', '2026235', 'N');
insert into cm_bill_det values ('CM0001', 'MUM', 'A1001', 'INFY', 'EQ', 'Y', 250000, 40000),
                               ('CM0001', 'MUM', 'A1002', 'TCS', 'EQ', 'Y', 120000, 20000),
                               ('CM0001', 'PUN', 'P2001', 'ITC', 'EQ', 'Y', 80000, 0);
insert into fo_sett_mst values ('F2026235', 'N', 'NN');
insert into fo_cmbill_mst values ('FO0001', 1, '10/12/2026', 'F2026235', 'N');
insert into fo_bill_det values ('FO0001', 'MUM', 'A1001', 'NIFTY26DECFUT', 'Y', 90000, 0);
insert into client_brok_det values (1, 'MUM', 'A1001', 'N', '01/04/2026', '31/03/2027', 10),
                                   (1, 'MUM', 'A1002', 'N', '01/04/2026', '31/03/2027', 0),
                                   (1, 'PUN', 'P2001', 'N', '01/04/2026', '31/03/2027', 25);
insert into mrgemployee.collat_reduc_stmt values ('MUMA1002', '09/12/2026', 75000);
insert into materialized_col values ('PUNP2002', 'Non Normal/Specified', 15000, '10/12/2026', 'SO', 'NSE');
insert into client_mst values (1, 'MUM', 'A1001', 'ASHA MEHTA', '01/04/2026', '31/03/2027', 'N'),
                              (1, 'MUM', 'A1002', 'RAVI NAIR', '01/04/2026', '31/03/2027', 'N'),
                              (1, 'PUN', 'P2001', 'SUNIL RAO', '01/04/2026', '31/03/2027', 'Y'),
                              (1, 'PUN', 'P2002', 'MEERA IYER', '01/04/2026', '31/03/2027', 'N');

-- Settlement master of the day and the day before (client list, digital statement list, CSV export)
delete from settlement_master;
insert into settlement_master values ('1', '10/12/2026', 'S2', 'A', 0, 'BRANCHHO', 'MUM', 1), ('1', '10/12/2026', 'S9', 'B', 20, 'ALL CLIENTS', 'PUN', 2),
                                     ('1', '10/12/2026', 'S7', 'X', 0, 'BRANCHHO', 'MUM', 1),
                                     ('1', '09/12/2026', 'S2', 'A', 0, 'BRANCHHO', 'MUM', 1);

-- Client list: A1002 is left out by the settlement code S7, P2002 comes in through the flag B code S9
delete from margin_settlement_nse; delete from transaction_client_info; delete from account_client_detail; delete from admin_client_role;
delete from langwise_statement_template; delete from langwise_statement_sub_template; delete from accnt_titles_dly;
insert into margin_settlement_nse values ('MUM', 'A1001', '10/12/2026', 'S1', 'N', 0, 'EQ'), ('MUM', 'A1002', '10/12/2026', 'S7', 'X', 0, 'EQ'),
    ('PUN', 'P2002', '10/12/2026', 'S9', 'B', 20, 'EQ');
insert into transaction_client_info values ('MUM', 'A1001', '10/12/2026', null, '0', '1'), ('MUM', 'A1002', '10/12/2026', null, '0', '1'),
    ('PUN', 'P2002', '10/12/2026', null, '0', '1');
insert into account_client_detail values ('1', 'MUM', 'A1001', 'EQ'), ('1', 'MUM', 'A1002', 'EQ'), ('1', 'PUN', 'P2002', 'EQ');
insert into admin_client_role values ('MUM', 'A1001', 'ASHA MEHTA', 'asha@example.com', 'N', 'I', 'Y', 'N'),
    ('MUM', 'A1002', 'RAVI NAIR', 'ravi@example.com', 'N', 'I', 'Y', 'N'), ('PUN', 'P2002', 'MEERA IYER', 'meera@example.com', 'N', 'I', 'N', 'Y');
insert into langwise_statement_sub_template values ('1', 'MUM', 'A1001', 1, 1), ('1', 'MUM', 'A1002', 1, 1), ('1', 'PUN', 'P2002', 1, 1);

-- Digital statement list
delete from bitstest_hierarchy_pb; delete from marginreport_humo_rs; delete from clientcontacts; delete from branchho;
insert into bitstest_hierarchy_pb values ('1', 'MUM', 'BRANCHHO', null, 1, 'FRAME', null), ('1', 'PUN', 'ALL CLIENTS', null, 2, 'FRAME', null);
insert into marginreport_humo_rs (firmnumber, branchho, branchsubho, familyho, fh, loginname, clientname, clientemailaddress, nameofthescrip,
    dealinginstructionsuserremarks, transactiondate, slipno, referenceid, regsegment, dealersubbookid, printflag, profunadviceonline, adviceprint, printedstatus)
    values ('1', 'MUM', 'MUM', 'MUM', 'MUM', 'BRANCHHO', 'ASHA MEHTA', 'asha@example.com', 'INFY', 'margin statement', '10/12/2026', '7001', 'MS1', 'EQUITIES CASH', 'NORMAL', 'N', 'N', 'Y', 'Y'),
           ('1', 'MUM', 'MUM', 'MUM', 'MUM', 'BRANCHHO', 'ASHA MEHTA', 'asha@example.com', 'NIFTY', 'margin statement', '10/12/2026', '7002', 'MS2', 'F&O', 'NORMAL', 'N', 'N', 'Y', 'Y'),
           ('1', 'PUN', 'PUN', 'PUN', 'PUN', 'ALL CLIENTS', 'MEERA IYER', 'meera@example.com', 'TCS', 'margin statement', '10/12/2026', '7003', 'MS3', 'EQUITIES CASH', 'NORMAL', 'N', 'N', 'Y', 'Y');

-- Margin position CSV export
delete from custom.trd_settlor; delete from temp_margin_position;
insert into custom.trd_settlor values ('2026235', 1, 'NR', '10/12/2026');
insert into temp_margin_position (market_id, business_date, app, company_code, company_name, expirydate, mtmmargin,
    trm_expusr_buy_qty, avg_usr_buy_rate, usr_buy_val, trm_expusr_sell_qty, avg_usr_sell_rate)
    values (1, '10/12/2026', 'US', 'RELI', 'RELIANCE INDUSTRIES', '24/12/2026', 1500, 100, 2500, 250000, 0, 0),
           (1, '10/12/2026', 'US', 'RELI', 'RELIANCE INDUSTRIES', '28/01/2027', -200, 0, 0, 0, 50, 2520),
           (1, '10/12/2026', 'US', 'INFY', 'INFOSYS', '24/12/2026', 300, 40, 1800, 72000, 40, 1810);

-- Ledger balance breakup (company schema cmpdbf, clearing schema cerdbf)
delete from cmpdbf.ac_rpt; delete from cmpdbf.client; delete from cmpdbf.v_fo_vardtls; delete from cmpdbf.v_varshare; delete from cmpdbf.v_eqcashtrade;
delete from cerdbf.adm_varcl; delete from cerdbf.bnkbal; delete from cerdbf.adhocmargin;
insert into cmpdbf.ac_rpt (entrydt, vtyp, drcr, cltcode, party_code, acname, particulars, narration, scrip_cd, series, vamt, isdefaultben) values
    ('10/12/2026', 18, 'B', 'A1001', 'A1001', 'ASHA MEHTA', 'DR FUND OBLIGATION', 'BILL', 'INFY', 'EQ', 48000, 1),
    ('10/12/2026', 18, 'S', 'A1002', 'A1002', 'RAVI NAIR', 'CR FUND OBLIGATION', 'BILL', 'TCS', 'EQ', 35000, 1);
insert into cerdbf.adm_varcl values ('A1001', '09/12/2026', 9600, 'D');
insert into cerdbf.bnkbal values ('P2001', '09/12/2026', 'C', 125000, 1, 'NE1');
insert into cerdbf.adhocmargin values ('A1002', '10/12/2026', 'D', 5000);
insert into cmpdbf.v_fo_vardtls values ('A1001', 'ASHA MEHTA', '10/12/2026', '10/12/2026', 'NIFTY', 'FUT', -25, 240, 'RM');
insert into cmpdbf.v_eqcashtrade values ('P2001', '10/12/2026', 'ITC', 'EQ', -100, 410, 41050, 'BK');

-- Fast client list (settlements of 10-Dec-2026 and the cash before settlement of 09-Dec-2026)
delete from market.g_client; delete from market.g_anglecode; delete from market.g_cashsettlementstatement; delete from market.g_foclientoutstanding_weekly;
delete from market.g_foineffect; delete from market.g_cashsettlementdetails; delete from market.g_fosettlementdetails; delete from commoncode.vbsglobalsubhoclienttable;
insert into market.g_anglecode values ('A1', 'Activeflag');
insert into market.g_client (enteringfirmnumber, client, clientname, branchcode, cashangle) values
    ('1', 'A1001', 'ASHA MEHTA', 'MUM', 'A1'), ('1', 'A1002', 'RAVI NAIR', 'MUM', 'A1');
insert into market.g_cashsettlementstatement values
    ('1', 'A1001', 'ASHA MEHTA', '10-Dec-2026', -48000, -48000, 1200, 2400, 3600, 100, 200, 300, 0, 0, 0, 0, 0),
    ('1', 'A1002', 'RAVI NAIR', '09-Dec-2026', 35000, 0, 0, 0, 0, 0, 0, 0, 5000, 0, 0, 5000, 0);
insert into market.g_foclientoutstanding_weekly values ('1', 'A1001', 'ASHA MEHTA', '10-Dec-2026', 6000, 0, 0, 0);
insert into market.g_foineffect values ('1', 'A1002', 'RAVI NAIR', '10-Dec-2026', '09-Dec-2026', 'D', 2500);

-- POA breakup (with the excess collateral breakup's bills above): an MTF line funded under SEBI MTF, a POA line and pledge, an early pay-in
delete from mtf_fund_det; delete from poa_pledge_temp; delete from poa_epi_temp;
insert into cm_bill_det values ('CM0001', 'MUM', 'A1002', 'ITC', 'EQ', 'Y', 60000, 15000, 'N', 'Y', 'N', 'MTF/2026/17', null),
                               ('CM0001', 'PUN', 'P2002', 'HDFC', 'EQ', 'Y', 40000, 4000, 'N', 'N', 'Y', null, 'CNC');
insert into mtf_fund_det values (1, '10/12/2026', 'MUM', 'A1002', 'CM0001', 'ITC', 30000, 'MTF/2026/17', 'Y');
insert into poa_pledge_temp values (1, '10/12/2026', 'PUN', 'P2002', 'HDFC', 20, 1650, 25, 'N');
insert into poa_epi_temp values ('MUM', 'A1001', 'INFY', 10, 1500, 12);
insert into client_brok_det values (1, 'MUM', 'A1001', 'E', '01/04/2026', '31/03/2027', 0), (1, 'PUN', 'P2002', 'N', '01/04/2026', '31/03/2027', 15);
