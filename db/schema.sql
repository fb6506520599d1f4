-- Tables and functions that the jobs' statements read, in their plainest form.

-- Settlement master (LdAddon.ldclasslibrary.getSettlementmaster)
create table settlement_master (
    firm_number varchar(10),
    settlement_date date,
    statement_settlement_code varchar(20),
    introducer_flag varchar(1),
    mtu_amount double precision,
    loginname varchar(30),
    subho varchar(20),
    hierarchylevel integer
);

-- Excess collateral / call auction breakup
create table cm_sett_mst (sett_no varchar(20), sett_type varchar(5), auction_part varchar(5));
create table cm_cmbill_mst (bill_no varchar(20), firm_no integer, bill_dt date, sett_no varchar(20), sett_type varchar(5));
create table cm_bill_det (
    bill_no varchar(20), branch_cd varchar(10), party_cd varchar(20), scrip_cd varchar(20), inst_type varchar(5),
    clear_mode varchar(1), balshareval double precision, obligdelv double precision,
    cusa_flag varchar(1), mtf_flag varchar(1), poa_flag varchar(1), agreement_no varchar(20), product varchar(10)
);
create table fo_sett_mst (sett_no varchar(20), sett_type varchar(5), auction_part varchar(5));
create table fo_cmbill_mst (bill_no varchar(20), firm_no integer, bill_dt date, sett_no varchar(20), sett_type varchar(5));
create table fo_bill_det (
    bill_no varchar(20), branch_cd varchar(10), party_cd varchar(20), scrip_cd varchar(20),
    clear_mode varchar(1), balshareval double precision, obligdelv double precision
);
create table client_brok_det (
    firm_no integer, branch_cd varchar(10), party_cd varchar(20), cl_type varchar(1), d_from date, d_to date,
    personvarmar double precision
);
create table personalmar_hist_mst (firm_no integer, branch_cd varchar(10), party_cd varchar(20), scrictpertper double precision);
create schema mrgemployee;
create table mrgemployee.collat_reduc_stmt (order_number varchar(30), eff_dt date, collateral double precision);
create table materialized_col (
    party_code varchar(30), auction_type2 varchar(40), netobligvalue double precision, sauda_date date,
    tran_cat varchar(5), bdp_id varchar(10)
);
create table client_mst (
    firm_no integer, branch_cd varchar(10), party_cd varchar(20), party_name varchar(60), d_from date, d_to date,
    las_client varchar(1)
);

-- Margin position CSV export
create schema custom;
create table custom.trd_settlor (settlement_no varchar(20), market_id integer, market_type varchar(5), business_date date);
create table temp_margin_position (
    market_id integer, business_date date, app varchar(5),
    company_code varchar(20), company_name varchar(60), party_code varchar(20), product varchar(10), symbol varchar(20),
    series varchar(10), expirydate date, strikeprice double precision, optiontype varchar(5), mtmmargin double precision,
    trm_expusr_buy_qty double precision, avg_usr_buy_rate double precision, usr_buy_val double precision,
    trm_expusr_sell_qty double precision, avg_usr_sell_rate double precision, usr_sell_val double precision,
    trm_expusr_nd_qty double precision, trm_expusr_nd_amt double precision,
    pro_expusr_buy_qty double precision, avgpro_usr_buy_rate double precision, pro_usr_buy_val double precision,
    pro_expusr_sell_qty double precision, avgpro_usr_sell_rate double precision, pro_usr_sell_val double precision,
    pro_expusr_nd_qty double precision, pro_expusr_nd_amt double precision,
    disp_opb_qty double precision, dsip_opb_rate double precision, disp_opb_amt double precision,
    disp_cash_qty double precision, disp_cash_rate double precision, disp_cash_amt double precision,
    disp_clb_qty double precision, disp_oclb_qty double precision, disp_oclb_rate double precision,
    disp_oclb_port double precision, disp_oclb_amt double precision, elexp_fut_amt double precision, pnl_on_mtm double precision
);

-- Ledger balance breakup: the company schema (gcCmpdbf) and the clearing schema (gcCerDbf)
create schema cmpdbf;
create table cmpdbf.ac_rpt (
    entrydt date, tradedate date, vtyp integer, drcr varchar(1), cltcode varchar(20), party_code varchar(20),
    acname varchar(100), particulars varchar(60), narration varchar(100), scrip_cd varchar(20), series varchar(5),
    vamt double precision, isdefaultben integer, transfermode varchar(10)
);
-- read without its schema too, as through the login's synonym
create view ac_rpt as select * from cmpdbf.ac_rpt;
create table cmpdbf.client (party_code varchar(20), settflag varchar(1));
create table cmpdbf.v_fo_vardtls (
    party_code varchar(20), acname varchar(100), tradedate date, valuedate date, scrip_cd varchar(20), series varchar(5),
    qty double precision, rate double precision, loginby varchar(5)
);
create table cmpdbf.v_varshare (
    party_code varchar(20), cltcode varchar(20), acname varchar(100), entdt date, valuedate date, vtyp integer,
    scrip_cd varchar(20), series varchar(5), qty double precision, varrate double precision
);
create table cmpdbf.v_eqcashtrade (
    party_code varchar(20), tradedate date, scrip_cd varchar(20), series varchar(5), qty double precision,
    rate double precision, total_trade_plus_tax double precision, loginby varchar(5)
);
create schema cerdbf;
create table cerdbf.adm_varcl (party_code varchar(20), vardt date, maramt double precision, mrgntrflag varchar(1));
create table cerdbf.bnkbal (
    partycode varchar(20), valuedate date, creditdebit varchar(1), clearingbalance double precision,
    isdefaultben integer, transfermode varchar(10)
);
create table cerdbf.adhocmargin (partycode varchar(20), valuedate date, mrgntrflag varchar(1), adhocmarginamount double precision);

create function partyname(varchar) returns varchar
    language sql stable as 'select max(party_name) from client_mst where party_cd = $1';

-- Digital statement list
create table marginreport_humo_rs (
    firmnumber varchar(10), branchho varchar(100), branchsubho varchar(30), familyho varchar(30), fh varchar(30),
    loginname varchar(60), dealingofficename varchar(60), clientname varchar(100), clienttype varchar(20),
    bitclientfinancier varchar(1), clientemailaddress varchar(100), firmgmailid varchar(100), uploadsource varchar(10),
    instrumentname varchar(60), nameofthescrip varchar(60), transactiondate date, slipno varchar(20), referenceid varchar(20),
    quantity double precision, rate double precision, tradedvalue double precision, totalamount double precision,
    bouncedstatus varchar(1), brokeragepaid varchar(1), basicfinderpaid varchar(1), basicamount double precision,
    nscsegment varchar(30), regsegment varchar(30), dealersubbookid varchar(20), dealinginstructionsuserremarks varchar(200),
    panimagefile varchar(100), cdsliimagefile varchar(100), selfdeclarationimage varchar(100), humoreport varchar(100),
    printflag varchar(1), profunadviceonline varchar(1), adviceprint varchar(1), printedstatus varchar(1),
    phoneordertype varchar(1), dealclosuredate date, branchcode varchar(10), famcode varchar(30), subfamcode varchar(30),
    dealercode varchar(30), curdealercode varchar(30), teamleadercode varchar(30), introducercode varchar(30), relationshipmgrcode varchar(30)
);
create table bitstest_hierarchy_pb (
    firmnumber varchar(10), subho varchar(30), loginname varchar(60), ln varchar(60), hierarchylevel integer,
    uploadsource varchar(10), dealclosuredate date
);
create table clientcontacts (
    firmnumber varchar(10), refslipno varchar(20), ordersubbookid varchar(20), ordertransactiondate date, dealclosuredate date
);
create table clienthead (
    firmnumber varchar(10), slipno varchar(20), loginname varchar(60), transactiondate date, profunadviceonline varchar(1),
    adviceprint varchar(1)
);
create table clientexchange (firmnumber varchar(10), clientcode varchar(30), exchange varchar(10));
create table branchho (firmnumber varchar(10), login varchar(30), branchho varchar(100), familyho varchar(30), fh varchar(30));
create table finmasterattempts (
    firmnumber varchar(10), financialyear varchar(10), pdffilename varchar(200), weburl varchar(200), assignhelper varchar(30),
    stmtdate date, status varchar(10), firmname varchar(100), errormessage varchar(200), pushedtoserver varchar(400),
    attachment varchar(200), shfilepath varchar(200), emailid varchar(100), stmtoption varchar(30), referenceid varchar(20),
    sendingcategory integer, subject varchar(200), body varchar(400), slipno varchar(20), save varchar(3)
);

-- Client list for margin statements
create table margin_settlement_nse (
    bse_branchcode varchar(10), fts_clientcode varchar(20), transaction_date date, statement_settlement_code varchar(20),
    introducer_flag varchar(1), mtu_amount double precision, statement_segment_reference varchar(10)
);
create table transaction_client_info (
    bse_branchcode varchar(10), fts_clientcode varchar(20), transaction_date date, active_date date, active_flag varchar(1),
    cash_flag varchar(1)
);
create table account_client_detail (firm_number varchar(10), bse_branchcode varchar(10), fts_clientcode varchar(20), default_segmentid varchar(10));
create table admin_client_role (
    bse_branchcode varchar(10), fts_clientcode varchar(20), fts_clientname varchar(100), fts_email1 varchar(100),
    fts_institutionflag varchar(1), dp_boinstitution varchar(1), bse_regstatement varchar(1), bse_mfssstatement varchar(1)
);
create table langwise_statement_template (
    firm_number varchar(10), statement_description varchar(60), display_flag integer,
    for_ura_debit_balance_please_contact varchar(200), pms_pr varchar(200), customer_service_helpline varchar(200),
    our_contact_info varchar(200), hofirmlvl varchar(200), owner_half varchar(200)
);
create table langwise_statement_sub_template (
    firm_number varchar(10), branch_code varchar(10), client_code varchar(20), list_flag integer, display_flag integer
);
create table accnt_titles_dly (
    segment_type integer, account_type varchar(5), branch_code varchar(10), client_code varchar(20), account_name varchar(100),
    account_number varchar(30), expiry_date date, netdebitorcreditwithcode varchar(60), the_balance_is_made_up varchar(200),
    the_balance_is varchar(60), thebalanceismadeupdefinition varchar(200), debitorcreditwordcash varchar(20),
    debitorcreditwordfo varchar(20), netdebitcreditword varchar(20)
);

-- Fast client list; settlement dates of the market tables are kept as text (dd-Mon-yyyy), which the
-- settlement filters list after a '-1'
create schema market;
create table market.g_client (
    enteringfirmnumber varchar(10), client varchar(20), clientname varchar(100), branchcode varchar(10), paymentype varchar(10),
    cashangle varchar(10), commodityclient varchar(1), emailconfirmed varchar(1), master_inst_code varchar(10)
);
create table market.g_anglecode (code varchar(10), angletypename varchar(30));
create table market.g_cashsettlementstatement (
    enteringfirmnumber varchar(10), client varchar(20), clientname varchar(100), settlementdate varchar(11),
    cashbalance double precision, netpayable double precision, veryshortmargin double precision, shortmargin double precision,
    longmargin double precision, veryshortcomprs double precision, shortcomprs double precision, longcomprs double precision,
    veryshortlienrs double precision, shortlienrs double precision, longlienrs double precision, shortlientot double precision,
    longlientot double precision
);
create table market.g_foclientoutstanding_weekly (
    enteringfirmnumber varchar(10), client varchar(20), clientname varchar(100), settlementdate varchar(11),
    pay double precision, paydue double precision, futilres double precision, payfutres double precision
);
create table market.g_foineffect (
    enteringfirmnumber varchar(10), client varchar(20), clientname varchar(100), settlementdate varchar(11),
    settleddate varchar(11), tradestatus varchar(1), netpayable double precision
);
create table market.g_cashsettlementdetails (
    enteringfirmnumber varchar(10), client varchar(20), clientname varchar(100), settlementdate varchar(11),
    settlementmodel varchar(10), segment varchar(20), matchregister_yn varchar(1)
);
create table market.g_fosettlementdetails (
    client varchar(20), fobeforesettlementdate varchar(11), fobeforesettlementmodel varchar(10),
    fowithintheweeksettlementdate varchar(11), fowithintheweeksettlementmodel varchar(10), fosettlementdate varchar(11),
    fosettlementmodel varchar(10), cashbeforesettlementdate varchar(11), cashbeforesettlementmodel varchar(10)
);
create schema commoncode;
create table commoncode.vbsglobalsubhoclienttable (firm varchar(10), login varchar(30), client varchar(20));

create function Isecmargineconfirmed(varchar) returns integer
    language sql stable as
    'select case when exists (select 1 from market.g_client where client = $1 and emailconfirmed = ''Y'') then 1 else 0 end';

-- POA breakup (besides the excess collateral breakup's tables): MTF funding, the day's POA pledges and early pay-in
create table mtf_fund_det (
    firm_no integer, fund_dt date, branch_cd varchar(10), party_cd varchar(20), bill_no varchar(20), scrip_cd varchar(20),
    margin_amt double precision, agreement_no varchar(20), sebi_mtf varchar(1)
);
create table poa_pledge_temp (
    firm_no integer, pledge_dt date, branch_cd varchar(10), party_cd varchar(20), scrip_cd varchar(20),
    pledge_qty double precision, close_rate double precision, haircut double precision, release_flag varchar(1)
);
create table poa_epi_temp (
    branch_cd varchar(10), party_cd varchar(20), scrip_cd varchar(20), epi_qty double precision, close_rate double precision,
    var_perc double precision
);
create table transaction_branch_commodity (
    bse_branchcode varchar(10), commodity_onboard_flag varchar(1), commodity_payin_cash_flag varchar(1),
    commodity_payout_cash_flag varchar(1), commodity_startdate date
);
create table account_firm_detail (
    firm_number varchar(10), firm_address1 varchar(200), firm_phone varchar(30), firm_fax varchar(30), firm_email varchar(100),
    firm_pan varchar(20), firm_contactperson varchar(60), firm_applicationno varchar(30), firm_date varchar(10), firm_sebiregno varchar(30),
    firm_euin varchar(30), firm_shortname varchar(30), firm_bankname varchar(60), firm_bankbranch varchar(60),
    firm_bankaccountnumber varchar(30), firm_bankaccounttype varchar(20), firm_bankmicrnumber varchar(20), firm_bankifsc varchar(20),
    firm_code varchar(10), firm_logo varchar(200), firm_sro_name varchar(60)
);
-- Client list: branches of a sub-HO login with more than 75 sub-branches
create table account_branch_master (firm_number varchar(10), bse_branchcode varchar(10));
create table admin_usercategory_role (user_code varchar(30), bse_branchcode varchar(10));
