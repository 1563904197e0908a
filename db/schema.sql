create table if not exists MEMBRES (
    ID varchar(16) primary key,
    NOM varchar(50),
    PRENOM varchar(50),
    DATE_NAISSANCE datetime,
    DATE_INSCRIPTION datetime,
    ACTIF boolean not null,
    TELEPHONE varchar(20),
    EMAIL varchar(100),
    PHOTOS varchar(255) not null default '',
    ADRESSE varchar(255),
    DESCRIPTION varchar(1000),
    ANTONY boolean
);
create table if not exists PARAMS_STK (STK_MEMBRE varchar(16));
